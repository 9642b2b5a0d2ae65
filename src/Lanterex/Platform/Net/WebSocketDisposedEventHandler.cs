/*
 * Callback type of IWebSocket.Disposed, receiving the socket being disposed.
 */
namespace Lanterex.Platform.Net
{
    public delegate void WebSocketDisposedEventHandler(object sender, IWebSocketDisposedEventArgs e);
}
