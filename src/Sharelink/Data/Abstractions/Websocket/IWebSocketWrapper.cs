using System;
using Lanterex.Platform.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using System.Threading.Tasks;
using System.Threading;
using System.IO;


namespace Sharelink.Data.Abstractions.Websocket
{
  //Allows us to mock the client, we can create
  //a custom client and control all the things the clien
  //can and cannot do for us

  public interface IWebSocketWrapper
  {
    //WebSocket Start
    int ConnectionID { get; }
    /// <summary>
    /// UseSSL selects a secure socket; UploadPath and UnifiedThumbnailPath are device paths used
    /// with it.
    /// </summary>
    bool IsOpened { get; }
    bool UseSSL { get; }
    string UploadPath { get; }
    string UnifiedThumbnailPath { get; }
    ConnectStatus ConnectStatus { get; }
    IWebSocketClient WebSocket { get; }
    AppResource Resource { get; set; }
    /// <summary>
    /// Token from the device after login, used by later requests.
    /// </summary>
    string AuthenticationToken { get; }


    event EventHandler Opened;
    event EventHandler Closed;
    event EventHandler<IMessageEventArgs> MessageReceived;
    event EventHandler<IErrorEventArgs> Error;
    event AuthenticationRequiredEventHandler PasswordRequired;
    event AuthenticationRequiredEventHandler AccessCodeRequired;
    event AuthenticationRequiredEventHandler ModeratorApprovalRequired;
    event AuthenticationRequiredEventHandler ModeratorApproved;

    /// <summary>
    /// waitForByeMessage true waits for the device's goodbye before closing.
    /// </summary>
    Task Close(bool waitForByeMessage = true);
    /// <summary>
    /// Returns false when the socket did not open in time; connectTimeout is in milliseconds.
    /// </summary>
    Task<bool> Open(string ipAddress, string username = "", string password = "", string accessCode = "", int connectTimeout = 7500);
    Task Send(string json);
    /// <summary>
    /// log false keeps the message out of the log, for payloads that should not be recorded.
    /// </summary>
    Task SendMessage(string json, bool log = true);

    /// <summary>
    /// size is the stream length in bytes; the token cancels the upload.
    /// </summary>
    Task UploadFileAsync(Stream mediaStream, string fileName, long size, CancellationToken c);

    //WebSocket End
  }
}
