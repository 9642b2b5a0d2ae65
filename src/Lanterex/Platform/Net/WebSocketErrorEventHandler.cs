/*
 * Callback type of IWebSocket.Error, receiving the exception and the connection status.
 */
namespace Lanterex.Platform.Net
{
    public delegate void WebSocketErrorEventHandler(object sender, IWebSocketErrorEventArgs e);
}
