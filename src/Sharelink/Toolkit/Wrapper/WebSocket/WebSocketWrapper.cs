/*
 * A concrete WebSocket wrapper that passes its secure flag to WebSocketWrapperBase and defaults to
 * true.
 */
namespace Sharelink.Toolkit.Wrapper.WebSocket
{
    public class WebSocketWrapper : WebSocketWrapperBase
    {
        public WebSocketWrapper(bool secure = true) : base(secure)
        {
        }
    }
}
