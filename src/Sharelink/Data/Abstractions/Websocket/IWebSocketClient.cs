/*
 * Websocket client contract: Open takes a URL, protocol, credentials, headers and a millisecond
 * timeout, after which Send and Close act on the link. Events report opening, closing with a
 * ConnectionClosedIdentity reason, errors, log entries and incoming messages as WebSocketMessage,
 * disposal, and password requests.
 */
using System;
using System.Collections.Generic;
using Lanterex.Platform.Abstractions;

namespace Sharelink.Data.Abstractions.Websocket
{
  public interface IWebSocketClient : IDisposable
  {
    bool IsOpen { get; }
    AppResource Resource { get; set; }

    void Open(string url, string protocol, string username, string password, IDictionary<string, string> headers, int timeoutMillisec);
    void Close();
    void Send(string message);

    event EventHandler<ConnectionClosedIdentity> Closed;
    event EventHandler Opened;
    event EventHandler<WebSocketMessage> Error;
    event EventHandler<WebSocketMessage> Logged;
    event EventHandler<WebSocketMessage> MessageReceived;
    event EventHandler<IWebSocketClient> Disposed;

    event AuthenticationRequiredEventHandler PasswordRequired;
  }
}
