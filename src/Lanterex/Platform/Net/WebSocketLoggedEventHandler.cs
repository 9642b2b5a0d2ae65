/*
 * Callback type of IWebSocket.Logged, receiving the logged response text.
 */
namespace Lanterex.Platform.Net
{
    public delegate void WebSocketLoggedEventHandler(object sender, IWebSocketLoggedEventArgs e);
}
