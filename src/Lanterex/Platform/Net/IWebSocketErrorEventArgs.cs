/*
 * Pairs a websocket exception with the connection status at the time of the error.
 */
namespace Lanterex.Platform.Net
{
    using System;

    public interface IWebSocketErrorEventArgs
    {
        Exception Error { get; set; }

        WebSocketStatus Status { get; set; }
    }
}
