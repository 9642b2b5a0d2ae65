/*
 * Supplies a media projection callback whose stop notification does nothing.
 */
using Android.Media.Projection;

namespace Sharelink.Plugin.WebRTC
{
    public class MediaProjectionStopCallback : MediaProjection.Callback
    {
        public override void OnStop()
        {
        }
    }
}
