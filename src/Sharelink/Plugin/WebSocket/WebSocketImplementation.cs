/*
 * Wraps a bridge-based WebSocket connection behind IWebSocketClient and turns the bridge's
 * callbacks into .NET events. Open creates a BridgeController that is given this instance, and
 * Send and Close go through that controller, so Open must run first. The Raise* overrides update
 * IsOpen, raise the matching public event and then pass on to the base class. Error texts are
 * classified into a ConnectStatus from a leading numeric id or from known phrases. Exceptions in
 * the public operations are reported through the Error event instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Websockets.DroidBridge;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Data.Abstractions.Enums;
using Lanterex.Platform.Utility;
using Lanterex.Platform.Abstractions;

namespace Sharelink.Plugin.WebSocket
{/// <summary>
    /// Implementation of <see cref="IWebSocketClient" /> for Android.
    /// </summary>
    public class WebSocketImplementation : BridgeProxy, IWebSocketClient
    {
        #region Constants and Fields

        /// <summary>
        /// Built lazily by GetMessageTypeID on first use, then shared by all instances because it
        /// is static.
        /// </summary>
        private static Regex MessageIdRegex;
        /// <summary>
        /// Matches a leading bracketed number: "[2] text" captures "2" in the ID group, while text
        /// without that prefix does not match.
        /// </summary>
        private const string MessageIdPattern = @"^\[(?<ID>\d+)\]";
        /// <summary>
        /// Replaced by each Open call, and Send and Close use whichever controller the latest Open
        /// made. Before any Open it is null.
        /// </summary>
        private BridgeController _controller;
        #endregion

        #region Events
        /// <summary>
        /// Backing delegates for the public events; the explicit add and remove accessors combine
        /// handlers into these fields or remove them.
        /// </summary>
        private EventHandler<ConnectionClosedIdentity> _closedEventHandler;
        private EventHandler _openedEventHandler;
        private EventHandler<WebSocketMessage> _errorEventHandler;
        private EventHandler<WebSocketMessage> _loggedEventHandler;
        private EventHandler<WebSocketMessage> _messageReceivedHandler;
        private EventHandler<IWebSocketClient> _disposedEventHandler;
        private AuthenticationRequiredEventHandler _passwordEventHandler;
        public event AuthenticationRequiredEventHandler PasswordRequired
        {
            add { this._passwordEventHandler += value; }
            remove { this._passwordEventHandler -= value; }
        }
        /// <summary>
        /// Occurs when [on close].
        /// </summary>
        public event EventHandler<ConnectionClosedIdentity> Closed
        {
            add { this._closedEventHandler += value; }
            remove { this._closedEventHandler -= value; }
        }

        /// <summary>
        /// Occurs when [on open].
        /// </summary>
        public event EventHandler Opened
        {
            add { this._openedEventHandler += value; }
            remove { this._openedEventHandler -= value; }
        }
        /// <summary>
        /// Occurs when [on error].
        /// </summary>
        public event EventHandler<WebSocketMessage> Error
        {
            add { this._errorEventHandler += value; }
            remove { this._errorEventHandler -= value; }
        }
        /// <summary>
        /// Occurs when [on log].
        /// </summary>
        public event EventHandler<WebSocketMessage> Logged
        {
            add { this._loggedEventHandler += value; }
            remove { this._loggedEventHandler -= value; }
        }

        /// <summary>
        /// Occurs when [on message received].
        /// </summary>
        public event EventHandler<WebSocketMessage> MessageReceived
        {
            add { this._messageReceivedHandler += value; }
            remove { this._messageReceivedHandler -= value; }
        }
        public event EventHandler<IWebSocketClient> Disposed
        {
            add { this._disposedEventHandler += value; }
            remove { this._disposedEventHandler -= value; }
        }
        /// <summary>
        /// Each On* helper invokes its delegate only when at least one handler is subscribed, so
        /// raising with no subscribers does nothing.
        /// </summary>
        protected void OnPasswordRequired(object sender, ICredentialEventArg e)
        {
            this._passwordEventHandler?.Invoke(sender, e);
        }
        protected void OnClosed(object sender, ConnectionClosedIdentity e)
        {
            this._closedEventHandler?.Invoke(sender, e);
        }
        protected void OnOpened(object sender, EventArgs e)
        {
            this._openedEventHandler?.Invoke(sender, e);
        }
        protected void OnError(object sender, WebSocketMessage e)
        {
            this._errorEventHandler?.Invoke(sender, e);
        }
        protected void OnLogged(object sender, WebSocketMessage e)
        {
            this._loggedEventHandler?.Invoke(sender,e);
        }
        protected void OnMessageReceived(object sender, WebSocketMessage e)
        {
            this._messageReceivedHandler?.Invoke(sender,e);
        }
        protected void OnDisposed(object sender, IWebSocketClient e)
        {
            this._disposedEventHandler?.Invoke(sender, e);
        }
        #endregion

        #region IWebSocket implementation
        /// <summary>
        /// Set by the constructor from CrossUtility.Current.AppResourceFunc and settable by callers
        /// afterwards.
        /// </summary>
        public AppResource Resource { get; set; } 
        /// <summary>
        /// Becomes true only in RaiseOpened and false in Close or RaiseClosed, so it follows the
        /// bridge callbacks rather than the Open call itself.
        /// </summary>
        public bool IsOpen { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="WebSocketImplementation" /> class.
        /// </summary>
        public WebSocketImplementation()
        {
            ServicePointManager.ServerCertificateValidationCallback += (o, certificate, chain, errors) => true;
            // Fetched before SetData because both its array form and its k value are passed on
            // there.
            this.Resource = CrossUtility.Current.AppResourceFunc();
            this.SetData(null, this.Resource.ToArray(),this.Resource.k);
        }

        #endregion

        #region IWebSocket methods
        /// <summary>
        /// Close the connection.
        /// </summary>
        public void Close()
        {
            try
            {
                // Cleared before the controller call so IsOpen reads false even if closing throws.
                // If Open never ran, _controller is null and the resulting exception surfaces only
                // as an Error event.
                this.IsOpen = false;
                _controller.Close();

            }
            catch (Exception ex)
            {
                this.OnError(this, new WebSocketMessage(ex.Message));
            }
        }
        /// <summary>
        /// Open the specified connection.
        /// </summary>
        /// <param name="url">URL.</param>
        /// <param name="protocol">Protocol.</param>
        /// <param name="username">Username.</param>
        /// <param name="password">Password.</param>
        /// <param name="headers">Headers.</param>
        public void Open(string url, string protocol, string username = "", string password = "", IDictionary<string, string> headers = null, int timeout_millisec = 7500)
        {
            try
            {
                // Built with this instance so the controller has the proxy whose Raise* overrides
                // raise this object's events. The timeout, 7500 ms by default, is handed over
                // unchanged.
                _controller = new BridgeController(this);
                _controller.Open(url, protocol, username, password, headers, timeout_millisec);
            }
            catch (Exception ex)
            {
                // A failure here leaves IsOpen unchanged and is reported only through Error, so
                // callers must subscribe to Error to learn that opening failed.
                this.OnError(this, new WebSocketMessage(ex.Message));
            }
        }
        /// <summary>
        /// Releases all resource used by this instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Close runs first so Disposed subscribers already see IsOpen false, and the
                // instance is passed as both sender and argument. If an earlier step throws,
                // base.Dispose is skipped and the exception goes to Error.
                this.Close();
                this.OnDisposed(this,this);
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                this.OnError(this, new WebSocketMessage(ex.Message));
            }
        }
        /// <summary>
        /// Send the specified message.
        /// </summary>
        /// <param name="message">Message.</param>
        public void Send(string message)
        {
            try
            {
                // Exceptions from the controller are caught and raised as Error events, including
                // the null reference that occurs before any Open.
                _controller.Send(message);
            }
            catch (Exception ex)
            {
                this.OnError(this, new WebSocketMessage(ex.Message));
            }
        }
        #endregion

        #region BridgeProxy overrides
        /// <summary>
        /// Raises the closed event.
        /// </summary>
        public override void RaiseClosed()
        {
            // Always reports NormalClosure, because this override receives no close code or reason
            // to pass on.
            this.IsOpen = false;
            this.OnClosed(this, ConnectionClosedIdentity.NormalClosure);
            base.RaiseClosed();
        }
        /// <summary>
        /// Raises the error event.
        /// </summary>
        /// <param name="message">Message.</param>
        public override void RaiseError(string message)
        {
            // The same text serves as the payload and as the input to classification, so "[1] bad
            // login" arrives with ConnectStatus.Unauthorized.
            this.OnError(this,new WebSocketMessage(MessageDirection.DataReceived,message,GetMessageTypeFromMessageTypeID(message)));
            base.RaiseError(message);
        }
        /// <summary>
        /// Raises the log event.
        /// </summary>
        /// <param name="message">Message.</param>
        public override void RaiseLog(string message)
        {
            this.OnLogged(this, new WebSocketMessage(message));
            base.RaiseLog(message);
        }
        /// <summary>
        /// Raises the message event.
        /// </summary>
        /// <param name="message">Message.</param>
        public override void RaiseMessage(string message)
        {
            // Incoming data messages always carry ConnectStatus.None; only error texts are
            // classified.
            this.OnMessageReceived(this,new WebSocketMessage(MessageDirection.DataReceived,message,ConnectStatus.None));
            base.RaiseMessage(message);
        }
        /// <summary>
        /// Raises the opened event.
        /// </summary>
        public override void RaiseOpened()
        {
            // IsOpen is set before Opened is raised so handlers already see the connection as
            // open.
            this.IsOpen = true;
            this.OnOpened(this, EventArgs.Empty);
            base.RaiseOpened();
        }
        #endregion

        #region Static fields

        /// <summary>
        /// Member order gives None 0, InvalidCredential 1 and RequireCredential 2. These are the
        /// numbers that the bracketed message prefix maps onto.
        /// </summary>
        private enum MessageTypeID
        {
            None,
            InvalidCredential,
            RequireCredential
        }

        private static MessageTypeID GetMessageTypeID(string message)
        {
            var mtid = MessageTypeID.None;
            if (MessageIdRegex == null)
            {
                // With RegexOptions.Compiled the first build is slower and later matches are
                // faster, and the static field keeps the single instance for reuse.
                MessageIdRegex = new Regex(MessageIdPattern, RegexOptions.Compiled);
            }
            var match = MessageIdRegex.Match(message);
            if (match.Success)
            {
                // Enum.Parse accepts the digit string as the underlying value, so "[2]" yields
                // RequireCredential. An undefined number such as "[9]" yields an unnamed value
                // that falls to the default case.
                mtid = (MessageTypeID)Enum.Parse(typeof(MessageTypeID), match.Groups["ID"].Value);
            }
            return mtid;
        }

        private static ConnectStatus GetMessageTypeFromMessageTypeID(string message)
        {
            // Null or empty text returns None before any regex match is tried, so Match never
            // receives null.
            if (string.IsNullOrEmpty(message))
            {
                return ConnectStatus.None;
            }

            switch (GetMessageTypeID(message))
            {
                case MessageTypeID.InvalidCredential:
                    return ConnectStatus.Unauthorized;

                case MessageTypeID.RequireCredential:
                    return ConnectStatus.PasswordRequired;

                // Without a numeric prefix, known phrases decide. Text starting with "Unable to
                // resolve host" gives DNSLookupFailure, text ending in "'401 Unauthorized'" gives
                // PasswordRequired and text ending in "'404 Not Found'" gives NotFound. Anything
                // else gives Error.
                case MessageTypeID.None:
                    if(message.IndexOf("Unable to resolve host") == 0)
                    {
                        return ConnectStatus.DNSLookupFailure;
                    }
                    if (message.EndsWith("'401 Unauthorized'"))
                    {
                        return ConnectStatus.PasswordRequired;
                    }
                    if (message.EndsWith("'404 Not Found'"))
                    {
                        return ConnectStatus.NotFound;
                    }
                    return ConnectStatus.Error;

                // Reached for parsed numbers outside the named members, such as "[9]", which are
                // classified as Error.
                default:
                    return ConnectStatus.Error;
            }
        }
        #endregion
    }
}
