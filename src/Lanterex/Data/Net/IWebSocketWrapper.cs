  using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Lanterex.Platform.Net;

namespace Lanterex.Data.Net
{
    /// <summary>
    /// Generic message event model used in cross platform implementations.
    /// </summary>
    public interface IMessageEventArgs
    {
        /// <summary>
        /// Exception that may have occured during a message receive operation).
        /// </summary>
        Exception Error { get; }
        /// <summary>
        /// True if an exception occured during message receive operations.  The exception is stored in Error.
        /// </summary>
        bool HasError { get; }

        /// <summary>
        /// Gets any message associated parameters.
        /// </summary>
        System.Collections.Generic.List<string> Params { get; }
        /// <summary>
        /// The message type of the rcvd message.
        /// </summary>
        MessageType MessageType { get; }
        /// <summary>
        /// The string json received prior to cleaning.
        /// </summary>
        string OriginalJson { get; }
        /// <summary>
        /// The string json received, cleaned, and ready for serialization/deserialization.
        /// </summary>
        string ParsedJson { get; }
        /// <summary>
        /// Gets a value from the Received Message.
        /// </summary>
        /// <typeparam name="T">The type of value expected to be returned.</typeparam>
        /// <param name="valueTokenKey">The key (AKA jtoken name) to add to the response.</param>
        T GetValue<T>(string valueTokenKey = "id");

        /// <summary>
        /// Matches the ConnectionID of the socket the message arrived on.
        /// </summary>
        int ConnectionID { get; }
        ILog Log { get; }
    }

    /// <summary>
    /// Generic Error Event arguments
    /// </summary>
    public interface IErrorEventArgs
    {
        /// <summary>
        /// Status records the socket state at the time of the error. MessageArgs holds the message
        /// being handled, when there is one.
        /// </summary>
        Exception Exception { get; }
        WebSocketStatus Status { get; }
        IMessageEventArgs MessageArgs { get; }
    }

    /// <summary>
    /// Required interface for all implementations of websocket
    /// </summary>
    public interface IWebSocketWrapper : IDisposable
    {
        /// <summary>
        /// Occurs when the connection is closed.
        /// </summary>
        event EventHandler Closed;

        /// <summary>
        /// ConnectionID returned in packets from WebSocket.  This is a UID.
        /// </summary>
        int ConnectionID { get; }

        #region Events
        /// <summary>
        /// Occurs when an error is encountered in operation or transport.
        /// </summary>
        event EventHandler<IErrorEventArgs> Error;
        /// <summary>
        /// Raised when a message is received from the hardware device.
        /// </summary>
        event EventHandler<IMessageEventArgs> MessageReceived;

        /// <summary>
        /// Occurs when the connection is opened.
        /// </summary>
        event EventHandler Opened;

        /// <summary>
        /// Raised when a file is uploaded to the hardware.
        /// </summary>
        event UploadFileCompletedEventHandler<long> UploadFileCompleted;
        /// <summary>
        /// Raised as the devices reports the progress hand.
        /// </summary>
        event UploadProgressChangedEventHandler UploadProgressChanged;
        /// <summary>
        /// Raised when a password is needed to authenticate the request.
        /// </summary>
        event AuthenticationRequiredEventHandler PasswordRequired;
        /// <summary>
        /// Raised when an Access Code is required to authenticate the request.
        /// </summary>
        event AuthenticationRequiredEventHandler AccessCodeRequired;
        /// <summary>
        /// Raised when a moderator's permission is required to authenticate the request.
        /// </summary>
        event AuthenticationRequiredEventHandler ModeratorApprovalRequired;
        /// <summary>
        /// Raised once a moderator has allowed the request that ModeratorApprovalRequired reported.
        /// </summary>
        event AuthenticationRequiredEventHandler ModeratorApproved;

        #endregion

        #region Properties

        /// <summary>
        /// True if the status of the session is opened.
        /// </summary>
        bool IsOpened { get; }
        /// <summary>
        /// Gets whether SSL is used within the connection.
        /// </summary>
        bool UseSSL { get; }

        /// <summary>
        /// Gets or sets the current associated file and password.
        /// </summary>
        AppResource Resource { get; set; }
        /// <summary>
        /// Gets the upload file absolute path.
        /// </summary>
        string UploadPath { get; }
        /// <summary>
        /// Gets unified thumbnail path.
        /// </summary>
        string UnifiedThumbnailPath { get; }
        /// <summary>
        /// Gets the original authentication request.
        /// </summary>
        string AuthenticationToken { get; }
        /// <summary>
        /// Gets the connection status of the session.
        /// </summary>
        WebSocketStatus Status { get; }

        /// <summary>
        /// Log for this session.
        /// </summary>
        ILog Log { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Closes a connection.
        /// </summary>
        /// <param name="waitForByeMessage">For legacy purposes, this is like a chose the room operation.</param>
        Task Close(bool waitForByeMessage = true);

        /// <summary>
        /// WebSocket especially opening connection
        /// </summary>
        /// <param name="ipAddress">IP address of Lanterex ShareLink room</param>
        /// <param name="username">Username</param>
        /// <param name="password">Password if required</param>
        /// <param name="accessCode">Access Code if required</param>
        /// <param name="connectTimeout">Attempt timeout</param>
        Task<bool> Open(string ipAddress, string username = "", string password = "", string accessCode = "", int connectTimeout = 7500);

        /// <summary>
        /// Sends a generic JSON message to the socket. Responses are handled in the MessageReceived event.
        /// </summary>
        /// <param name="json">Valid, in contract JSON message</param>
        Task Send(string json);

        /// <summary>
        /// Sends a generic JSON message to the socket. Responses are handled in the MessageReceived event.
        /// </summary>
        /// <param name="json">Valid, in contract JSON message</param>
        /// <param name="log">update the log</param>
        Task SendMessage(string json, bool log = true);

        /// <summary>
        /// Initiates an upload to the device.
        /// </summary>
        /// <param name="mediaStream">Stream to copy to the device.</param>
        /// <param name="fileName">The file name to create on the device.</param>
        /// <param name="size">The size of the file to create on the device.</param>
        /// <param name="c">Cancellation Token</param>
        Task UploadFileAsync(Stream mediaStream, string fileName, long size, CancellationToken c);

        #endregion
    }
}
