// Stand-in for Mono.Android: Android.Media.Projection (MediaProjection.Callback,
// MediaProjectionManager). No screen is captured.
using Android.Content;

namespace Android.Media.Projection
{
    public sealed class MediaProjection : Java.Lang.Object
    {
        MediaProjection()
        {
        }

        public abstract class Callback : Java.Lang.Object
        {
            public virtual void OnStop()
            {
            }
        }
    }

    public class MediaProjectionManager : Java.Lang.Object
    {
        /// <summary>The intent that asks the user for screen capture, started for a result (a host shows the consent).</summary>
        public Intent CreateScreenCaptureIntent()
        {
            return new Intent("android.media.projection.action.SCREEN_CAPTURE");
        }
    }
}
