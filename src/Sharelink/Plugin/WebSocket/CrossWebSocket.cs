using Sharelink.Data.Abstractions.Websocket;

namespace Sharelink.Plugin.WebSocket
{
    /// <summary>
    /// Creates the platform websocket client.
    /// </summary>
    public static class CrossWebSocket
    {
        /// <summary>
        /// A new client on every call: the wrapper makes one each time it opens and drops it when
        /// it closes.
        /// </summary>
        public static IWebSocketClient CreateInstance()
        {
            return new WebSocketImplementation();
        }
    }
}
