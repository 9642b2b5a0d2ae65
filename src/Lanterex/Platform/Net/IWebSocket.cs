namespace Lanterex.Platform.Net
{
    using System;
    using System.Collections.Generic;

    using Lanterex.Platform.Abstractions;

    /// <summary>
    /// Client websocket. Open is asynchronous, so wait for Opened before calling Send. Failures
    /// come through Error, and the end of the session through Closed.
    /// </summary>
    public interface IWebSocket : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether this instance is open.
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// Closes the opended connection.
        /// </summary>
        void Close();

        /// <summary>
        /// Gets or sets the resource, for indentifying the web socket.
        /// </summary>
        AppResource Resource { get; set; }

        /// <summary>
        /// Initiates an asynchronous request to open a client websocket to the specified URI.
        /// </summary>
        void Open(string url, string protocol, string username, string password, IDictionary<string, string> headers, int timeoutMillisec);

        /// <summary>
        /// Sends the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        void Send(string message);

        /// <summary>
        /// Occurs when web socket is closed.
        /// </summary>
        event WebSocketClosedEventHandler Closed;

        /// <summary>
        /// Occurs when web socket is opened.
        /// </summary>
        event EventHandler Opened;

        /// <summary>
        /// Occurs when web socket occurs an error.
        /// </summary>
        event WebSocketErrorEventHandler Error;

        /// <summary>
        /// Occurs when web socket logs a response.
        /// </summary>
        event WebSocketLoggedEventHandler Logged;

        /// <summary>
        /// Occurs when web socket receives a message.
        /// </summary>
        event WebSocketMessageEventHandler MessageReceived;

        /// <summary>
        /// Occurs when web socket class is being disposed.
        /// </summary>
        event WebSocketDisposedEventHandler Disposed;

        /// <summary>
        /// Raised when the server asks for credentials. The handler supplies them through the
        /// argument's settable fields.
        /// </summary>
        event AuthenticationRequiredEventHandler PasswordRequired;

        /// <summary>
        /// Logged gives raw responses. This gives the socket's own log.
        /// </summary>
        ILog Log { get; }
    }
}
