/*
 * Callback type of IWebSocket.Closed, receiving the close code, the reason and who closed the
 * connection.
 */
namespace Lanterex.Platform.Net
{
    public delegate void WebSocketClosedEventHandler(object sender, IWebSocketClosedEventArgs e);
}
