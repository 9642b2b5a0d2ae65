/*
 * Callback type of IWebSocket.MessageReceived, raised when the websocket receives a message.
 */
namespace Lanterex.Platform.Net
{
    public delegate void WebSocketMessageEventHandler(object sender, WebSocketMessageEventArgs e);
}
