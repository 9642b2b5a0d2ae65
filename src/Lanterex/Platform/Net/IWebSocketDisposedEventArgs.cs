/*
 * Hands handlers the websocket instance that is being disposed.
 */
namespace Lanterex.Platform.Net
{
    public interface IWebSocketDisposedEventArgs
    {
        IWebSocket WebSocket { get; }
    }
}
