using System;

namespace Lanterex.Platform.Net
{
    /// <summary>
    /// A message received on a websocket.
    /// </summary>
    public class WebSocketMessageEventArgs : EventArgs
    {
        public WebSocketMessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
