/*
 * Wraps a device web socket connection: Open builds the socket URI, gets an HTTPS login token,
 * opens the socket and then waits on ConnectionTimeoutWaitHandle until a handshake reply, the
 * connect timer or a socket error releases it. Outgoing and incoming messages share one queue that
 * a background loop (MessagingEventThreadProc) drains, so sends and handling run in queue order.
 * Incoming messages drive the handshake: the model reply triggers device queries, ReportEvent
 * triggers register, and register ends in Connected or a wait for moderator approval. Once
 * Connected, a watcher closes the link when incoming traffic stops, and bye or close messages
 * notify listeners and close. Close sends a delete, logs the token out and tears everything down
 * through UnInit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using System.Threading.Tasks;
using System.Threading;

using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Lanterex.Platform.Net;
using Lanterex.Platform.Messaging;

using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Utility;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Extensions;
using static Sharelink.Data.Abstractions.Supported;

using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.Messages;
using Sharelink.Infrastructure.ViewModels;

using Sharelink.Plugin.WebSocket;
using Sharelink.Plugin.Media;
using Sharelink.Plugin.Utility;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using AuthenticationRequiredEventHandler = Sharelink.Data.Abstractions.Websocket.AuthenticationRequiredEventHandler;
using ICredentialEventArg = Sharelink.Data.Abstractions.Websocket.ICredentialEventArg;
using ConnectionClosedIdentity = Sharelink.Data.Abstractions.Websocket.ConnectionClosedIdentity;

namespace Sharelink.Toolkit.Wrapper.WebSocket
{
    /// <summary>
    /// Subclasses reach the shared state through the protected members; most public events are
    /// raised with this instance as the sender.
    /// </summary>
    public abstract class WebSocketWrapperBase : IWebSocketWrapper
	{
		#region Fileds

		/// <summary>
		/// Default for Open's connectTimeout; the same value goes both to the connect timer and to
		/// WebSocket.Open.
		/// </summary>
		internal const int TEMPORARY_TIMEOUT = 7500;
		// The web client's chunk size by default (IWebClient.UploadFormDataAsChunksAsync).
		internal const int UPLOAD_CHUNK_SIZE = 16384;
		/// <summary>
		/// Passed as the sub protocol to WebSocket.Open and exposed through SubProtocol.
		/// </summary>
		private const string SUB_PROTOCOL = "lanterex-wipc";

		private const string PROTOCOL_SECURE_PREFIX = "https://";
		private const string PROTOCOL_UNSECURE_PREFIX = "http://";
		private const string CONNECTION_SUFFIX = "/api/wipc";

		private const string AUTH_LOGIN = "/api/login";
		private const string AUTH_LOGOUT = "/api/logout";
		private const string AUTH_FORMAT = PROTOCOL_SECURE_PREFIX + "{0}{1}";

        /// <summary>
        /// Backing delegates for the explicit event accessors below; each is invoked through its
        /// On... method.
        /// </summary>
        private EventHandler _closedEvent;
        private EventHandler _openedEvent;
        private EventHandler<IErrorEventArgs> _errorEvent;
        private EventHandler<IMessageEventArgs> _messageReceivedEvent;
        private AuthenticationRequiredEventHandler _passwordRequiredEvent;
        private AuthenticationRequiredEventHandler _accessCodeRequired;
        private AuthenticationRequiredEventHandler _moderatorApprovalRequired;
        private AuthenticationRequiredEventHandler _moderatorApproved;
        private EventHandler<ConnectStatus> _statusChangedEvent;

		/// <summary>
		/// Shared by the socket callbacks, Send and the messaging loop, so every access locks on
		/// the queue itself. It is null before Init and after UnInit, and QueueMessage then drops
		/// messages.
		/// </summary>
		protected Queue<WebSocketMessage> _eventQueue;
		/// <summary>
		/// Cancels the messaging loop and the keep-alive watcher; UnInit disposes it and Init
		/// creates a new one.
		/// </summary>
		protected CancellationTokenSource _eventCts;

		/// <summary>
		/// Linked source made per upload in UploadFileAsync; CancelFileUpload cancels it when the
		/// socket closes or fails.
		/// </summary>
		protected CancellationTokenSource tokenSource;

		/// <summary>
		/// Login/logout web client, created lazily in AuthToken and disposed in UnInit.
		/// </summary>
		private IWebClient _tokenClient;

		/// <summary>
		/// Connect timer; its Elapsed handler turns a slow open into a Timeout status.
		/// </summary>
		protected IAdvancedTimer Timer;

		/// <summary>
		/// Ticks (UTC) of the last incoming message. The socket thread writes it and the watcher
		/// reads it, hence Interlocked on both sides.
		/// </summary>
		private long _lastIncomingMessageTimestamp = DateTime.UtcNow.Ticks;

		/// <summary>
		/// The watcher allows this plus 500 ms of silence, i.e. 21500 ms, before it reports a lost
		/// connection.
		/// </summary>
		private int RECEIVER_TIMEOUT = 21000;

		#endregion Fileds

		public WebSocketWrapperBase(bool secure = true)
		{
			UseSSL = secure;
		}

		#region Properties ...

		/// <summary>
		/// Signalled by QueueMessage to wake MessagingEventThreadProc.
		/// </summary>
		protected AutoResetEvent MessagingWaitHandle { get; set; }
		/// <summary>
		/// Released by each write_file reply so UploadFileAsync sends its next chunk.
		/// </summary>
		protected AsyncAutoResetEvent SendChunkWaitHandle { get; set; }
        public IWebSocketClient WebSocket { get; private set; }

        /// <summary>
        /// Awaited by Open; SetAndNullAre releases it once and then drops it.
        /// </summary>
        protected AsyncAutoResetEvent ConnectionTimeoutWaitHandle { get; set; }

		public AppResource Resource { get; set; }
		public ConnectStatus ConnectStatus { get; set; }

		string _password = string.Empty;
		/// <summary>
		/// The setter trims newline characters from both ends ("abc\n" becomes "abc") and stores
		/// null or empty values unchanged.
		/// </summary>
		public string AuthenticationToken { get => authToken; private set => authToken = (!string.IsNullOrEmpty(value)) ? value.Trim(new char[] { '\n' }) : value; }
		string authToken = string.Empty;

		public bool UseSSL { get; private set; }
		protected string Hostname { get; set; }
		public string UploadPath { get; private set; }
		public string UnifiedThumbnailPath { get; private set; }
		protected string Uri { get; set; }
		protected string Address { get; set; }
		protected string SubProtocol { get => SUB_PROTOCOL; }
		protected long MessageId { get; set; }

		protected AccessMode AccessMode { get; set; }
		protected string AccessCode { get; private set; }
        protected string Password { get; private set; }
		protected string Username { get; private set; }

        protected string SessionToken { get; private set; }

		public int ConnectionID { get; protected set; }

		protected int ConnectTimeout { get; set; }

        /// <summary>
        /// AccessMode comes from the access_mode reply, so this is false until that reply has been
        /// handled.
        /// </summary>
        private bool IsModerated => AccessMode.Has(AccessMode.Moderated) || AccessMode.Has(AccessMode.RuntimeModerated);

		/// <summary>
		/// Open returns this value after its wait ends.
		/// </summary>
		public bool IsOpened { get; protected set; }

		#endregion Properties ...

		#region public event areas

		public event EventHandler<ConnectStatus> StatusChanged
		{
			add { _statusChangedEvent += value; }
			remove { _statusChangedEvent -= value; }
		}
			

		public event AuthenticationRequiredEventHandler ModeratorApproved
		{
			add { _moderatorApproved += value; }
			remove { _moderatorApproved -= value; }
		}

		public event AuthenticationRequiredEventHandler ModeratorApprovalRequired
		{
			add { _moderatorApprovalRequired += value; }
			remove { _moderatorApprovalRequired -= value; }
		}

		public event AuthenticationRequiredEventHandler AccessCodeRequired
		{
			add { _accessCodeRequired += value; }
			remove { _accessCodeRequired -= value; }
		}

		public event AuthenticationRequiredEventHandler PasswordRequired
		{
			add { _passwordRequiredEvent += value; }
			remove { _passwordRequiredEvent -= value; }
		}

		public event EventHandler Opened
		{
			add { _openedEvent += value; }
			remove { _openedEvent -= value; }
		}

		public event EventHandler Closed
		{
			add { _closedEvent += value; }
			remove { _closedEvent -= value; }
		}

		public event EventHandler<IErrorEventArgs> Error
		{
			add { _errorEvent += value; }
			remove { _errorEvent -= value; }
		}

		public event EventHandler<IMessageEventArgs> MessageReceived
		{
			add { _messageReceivedEvent += value; }
			remove { _messageReceivedEvent -= value; }
		}

		#endregion public event areas

		#region protect virtual methods

		/// <summary>
		/// The credential and error raisers below call this after their own event, so subscribers
		/// see the specific event first and the status change second.
		/// </summary>
		void OnStatusChanged(object sender, ConnectStatus status) => _statusChangedEvent?.Invoke(this, status);

		protected virtual void OnModeratorApproved(object sender, ICredentialEventArg e)
		{
			_moderatorApproved?.Invoke(this, e);
			OnStatusChanged(this, e.ConnectStatus);
		}

		protected virtual void OnModeratorApprovalRequired(object sender, ICredentialEventArg e)
		{
			_moderatorApprovalRequired?.Invoke(this, e);
			OnStatusChanged(this, e.ConnectStatus);
		}


		protected virtual void OnAccessCodeRequired(object sender, ICredentialEventArg e)
		{
			_accessCodeRequired?.Invoke(this, e);
			OnStatusChanged(this, e.ConnectStatus);
		}

		protected virtual void OnPasswordRequired(object sender, ICredentialEventArg e)
		{
			_passwordRequiredEvent?.Invoke(this, e);
			OnStatusChanged(this, e.ConnectStatus);
		}

		protected virtual void OnOpened(object sender, EventArgs e) => _openedEvent?.Invoke(this, e);

		protected virtual void OnClosed(object sender, EventArgs e) => _closedEvent?.Invoke(this, e);

		protected virtual void OnError(object sender, IErrorEventArgs e)
		{
			_errorEvent?.Invoke(this, e);
			OnStatusChanged(this, e.ConnectStatus);
		}

		protected virtual void OnMessageReceived(object sender, IMessageEventArgs e) => _messageReceivedEvent?.Invoke(this, e);
		#endregion protect virtual metods

		#region private methods

		/// <summary>
		/// The connect timer fired before the handshake finished: status becomes Timeout, the timer
		/// is detached, Error is raised and Open's wait is released. Open then returns IsOpened,
		/// which is false unless a handshake reply has already set it.
		/// </summary>
		void OnConnectTimerElapsed(object sender, ElapsedTimeEventArgs e)
		{
			ConnectStatus = Data.Abstractions.Enums.ConnectStatus.Timeout;
			StopTimer();
			OnError(this, new ErrorEventArgs("Timeout exception!", ConnectStatus.Timeout));
			SetAndNullAre();
		}

		/// <summary>
		/// Also called directly from NotifyLosingConnection with a ConnectionClosedIdentity. It
		/// cancels any running upload before Closed is raised.
		/// </summary>
		private void WebSocket_Closed(object sender, ConnectionClosedIdentity e)
		{
			CancelFileUpload();
			OnClosed(this, EventArgs.Empty);
		}

		private void QueueMessage(MessageDirection direction, string json) => QueueMessage(direction, new WebSocketMessage(direction, json));
		/// <summary>
		/// Enqueues under the lock and then signals the loop. Without a queue (before Init or after
		/// UnInit) the message is silently dropped, and exceptions are logged, not thrown.
		/// </summary>
		private void QueueMessage(MessageDirection direction, WebSocketMessage e)
		{
			try
			{
				if (_eventQueue != null)
				{
					lock (_eventQueue)
					{
						_eventQueue.Enqueue(e);
					}
					MessagingWaitHandle?.Set();
				}
			}
			catch (Exception ex)
			{
				CrossUtility.Current.DebugLogger.Error(ex);
			}
		}

		/// <summary>
		/// Detaches the handler before stopping, so a late tick cannot report a timeout after the
		/// connection is settled.
		/// </summary>
		private void StopTimer()
		{
			if (Timer != null)
			{
				Timer.Elapsed -= OnConnectTimerElapsed;
				Timer.Stop();
			}
		}

		/// <summary>
		/// Runs on the messaging loop thread and performs the actual socket send. Failures are only
		/// logged, so callers of SendMessage never see them.
		/// </summary>
		private void ProcessDataSent(WebSocketMessage e)
		{
			try
			{
				if (WebSocket != null)
				{
					WebSocket.Send(e.Message);
				}
			}
			catch (Exception ex)
			{
				CrossUtility.Current.DebugLogger.Error(ex);
			}
		}

		/// <summary>
		/// Called without await from the loop, so after its first await the rest of a message's
		/// handling can overlap with the next queued message. Order of steps: closing messages
		/// first, then the error check, then MessageReceived, then the per-type switch.
		/// </summary>
		private async void ProcessDataReceived(WebSocketMessage e)
		{
			try
			{
				string json = e.Message;

				if (string.IsNullOrEmpty(json))
					return;

				var args = new MessageEventArgs(json, ConnectionID);

				// Acts only when the JSON contains this connection's subscription path after
				// position 0 and contains no "replyto". The reason prefix then picks ExpoMode,
				// ClosedByServerForSystemReset or ClosedByServer.
				if (args.MessageType == MessageType.deleted_by_system_bye)
				{
					args.ParsedJobject.TryGetValue("value", out JToken jToken);

					if (jToken == null)
						return;

					ByeJsonMessage byeReason = JsonConvert.DeserializeObject<ByeJsonMessage>(jToken.ToString());
					// With ConnectionID 12 this is "/ml/connections/12".
					string WebBrowserSubscriptionURL = $"/ml/connections/{ConnectionID}";
					bool IsReplyTo = json.IndexOf("replyto") >= 0;

					if (json.IndexOf(WebBrowserSubscriptionURL) > 0 && !IsReplyTo)
					{
						if (!string.IsNullOrEmpty(byeReason.reason))
						{
							if (byeReason.reason.StartsWith("Start of presentation."))
							{
								NotifyLosingConnection(ConnectionClosedIdentity.ExpoMode);
							}
							else if (byeReason.reason.StartsWith("System configuration reset."))
							{
								NotifyLosingConnection(ConnectionClosedIdentity.ClosedByServerForSystemReset);
							}
							else
							{
								NotifyLosingConnection(ConnectionClosedIdentity.ClosedByServer);
							}
						}
						else
						{
							NotifyLosingConnection(ConnectionClosedIdentity.ClosedByServer);
						}
						await Close(false);
					}
				}
				else if (args.MessageType == MessageType.deleted_by_moderator_bye)
				{
					args.ParsedJobject.TryGetValue("value", out JToken jToken);

					if (jToken == null)
						return;

					ByeJsonMessage disconnectedInfo = JsonConvert.DeserializeObject<ByeJsonMessage>(jToken.ToString());
					ConnectionClosedIdentity closedIdentity = ConnectionClosedIdentity.UnKnown;
					String username = "";
					// A bye naming this connection's own id counts as disconnected_by_ow.
					bool IsMyself = this.ConnectionID == disconnectedInfo.connection_id;
					if (IsMyself)
					{
						closedIdentity = ConnectionClosedIdentity.disconnected_by_ow;
					}
					else if (IsModerated)
					{
						username = Locator.Current.SessionParent.GetUsernameByConnectionId(disconnectedInfo.connection_id);
						// IsMyself is already false in this branch, so this yields
						// ClosedByModerator. The username of the removed connection is passed
						// along in the notification.
						closedIdentity = IsMyself ? ConnectionClosedIdentity.disconnected_by_mode_ow : ConnectionClosedIdentity.ClosedByModerator;
					}
					else
					{
						closedIdentity = ConnectionClosedIdentity.disconnected_by_mode_ow;
					}

					NotifyLosingConnection(closedIdentity, username);

					await Close(false);
				}
				else if (args.MessageType == MessageType.CloseConnection || args.MessageType == MessageType.CloseConnectionFirmwareUpdate || args.MessageType == MessageType.CloseConnectionOpRecall)
				{
					NotifyLosingConnection(ConnectionClosedIdentity.ClosedByServer);
					await Close(false);
					return;
				}

				var errFlag = args.HasError;

				// A failed register ends the attempt: the socket closes, the timer stops and the
				// status becomes AccessCodeRequired if a password was given, otherwise Forbidden.
				// It raises AccessCodeRequired and releases Open, which returns false. Other
				// errors raise Error but still fall through to MessageReceived and the switch.
				if (errFlag)
				{
					var status = ConnectStatus.UpdateStatus;

					string strErrorSummary = $"WEBSOCKET ERROR CODE:{args.Error.Message}, MESSAGE TYPE: {args.MessageType.ToString()}";

					if (args.MessageType == MessageType.register)
					{
						await Close(true);
						StopTimer();
						IsOpened = false;

						if (!string.IsNullOrEmpty(Password))
						{
							status = ConnectStatus.AccessCodeRequired;
						}
						else
						{
							status = ConnectStatus.Forbidden;
						}

						ConnectStatus = status;
						OnAccessCodeRequired(this, new CredentialEventArgs() { ConnectStatus = status });
						SetAndNullAre();
						return;
					}
					else
					{
						OnError(this, new ErrorEventArgs(new Exception(strErrorSummary), status, args));
					}
				}

				// Subscribers get every message that reaches this point, including ones that carry
				// an error.
				OnMessageReceived(this, args);

				switch (args.MessageType)
				{
					case MessageType.ping:
						// Keep-alive reply built from the ping text. The ping itself already
						// refreshed the watcher timestamp.
						await SendMessage(MessageCenter.Message.Ping(json), true);
						break;

					case MessageType.write_file:

						// Device acknowledgement of an uploaded chunk; it releases the wait in
						// UploadFileAsync.
						if (SendChunkWaitHandle != null)
						{
							SendChunkWaitHandle.Set();
						}
						break;

					case MessageType.uf_upload_path:
						// Stored for UploadFileAsync, which uses it both as the URL path and as
						// the remote path.
						UploadPath = args.GetValue<string>("id");
						break;

					case MessageType.CloseConnectionHardwareTimeout:

						// IsOpened is false here, yet Opened is still raised and Open's wait is
						// released, so Open returns false.
						SetWebSocketStatus(ConnectStatus.HardwareTimeout, false, true, true, true);
						break;

					case MessageType.CloseConnectionFwApproved:

						SetWebSocketStatus(ConnectStatus.Busy, false, true, true, true);
						break;

					case MessageType.register:
						{
							// The id returned by register becomes ConnectionID, used by later
							// requests, the bye checks and DeleteConnection.
							ConnectionID = args.GetValue<int>("id");

							await SendMessage(MessageCenter.Message.GetUploadFilePath(ConnectionID), true);

							await SendMessage(MessageCenter.Message.GetFileExtensions(), true);

							// A moderated "participant" connects at once only if the reply's value
							// has approved set to true. Otherwise Open is released with IsOpened
							// false and an approval subscription is sent; a later SetAddrConfirm
							// moves the status to Connected.
							if (IsModerated && Username == "participant")
							{
								JToken messageBodyObject = null;
								bool isProcessStartup = false;
								if (args.ParsedJobject.TryGetValue("value", out messageBodyObject))
								{
									isProcessStartup = messageBodyObject.Value<bool>("approved");
								}

								if (isProcessStartup)
								{
									SetWebSocketStatus(ConnectStatus.Connected, true, true, true, true);
								}
								else
								{
									SetWebSocketStatus(ConnectStatus.ModeratorApprovalRequired, false, true, true, false);

									await SendMessage(MessageCenter.Message.SubscribeToConnectionApproved(ConnectionID), true);

									OnModeratorApprovalRequired(this, new CredentialEventArgs() { ConnectStatus = ConnectStatus });
								}
							}
							else
							{
								SetWebSocketStatus(ConnectStatus.Connected, true, true, true, true);
							}
						}
						break;

					case MessageType.model:
						// The id field holds a JSON object whose "number" must pass
						// PartNumbers.IsValid. If it does not, Error is raised and the socket
						// closes.
						string json_device = args.GetValue<object>("id").ToString();
						string model = JToken.Parse(json_device).Value<string>("number");

						if (!PartNumbers.IsValid(model))
						{
							OnError(this, new ErrorEventArgs(new Exception(Message.IncompatibleHardware), ConnectStatus.IncompatibleHardware, args));
							await Close(false);
							return;
						}

						// A valid model starts a batch of device queries; their replies are
						// handled in the cases below.
						await SendMessage(MessageCenter.Message.Send_GET_Request(MessageCenter.Message.ReplyTo.Path_AccessMode), true);
						await SendMessage(MessageCenter.Message.GetConnectionCount(), true);
						await SendMessage(MessageCenter.Message.GetHostName(), true);
						await SendMessage(MessageCenter.Message.GetMacAddressPortA(), true);
						await SendMessage(MessageCenter.Message.GetConfirmationMode(), true);
						await SendMessage(MessageCenter.Message.GetUnifiedThumbnailFilePath(), true);
						await SendMessage(MessageCenter.Message.GetFirmware(), true);
						break;

					case MessageType.ReportEvent:

						if (string.IsNullOrEmpty(Settings.Current.UserName))
						{
							Settings.Current.UserName = CrossUtility.Current.DeviceName;
						}

						// Registers using the device name, the stored user name (which defaults to
						// the device name), the access code and the client IP.
						var autherizedCredentialMessage = MessageCenter.Message.Register(CrossUtility.Current.DeviceName, Settings.Current.UserName, AccessCode, CrossUtility.Current.GetClientDeviceIPAdrress());
						// Sent with log false, so the message carrying the access code is not
						// written to the trace.
						await SendMessage(autherizedCredentialMessage, false);
						break;

					case MessageType.SetAddrConfirm:
						// The moderator's approval arrived: the connection counts as fully
						// connected now.
						SetWebSocketStatus(ConnectStatus.Connected, true, true, true, true);
						OnModeratorApproved(this, new CredentialEventArgs() { ConnectStatus = ConnectStatus });
						break;

					case MessageType.access_mode:
						{
							// "full_control" and "moderated" map directly. For "runtime",
							// current_mode picks the matching runtime flag. Any other value leaves
							// AccessMode unchanged.
							var accessMode = JToken.Parse(args.GetValue<object>("id").ToString());

							var mode = accessMode.Value<string>("mode");

							var runningMode = accessMode.Value<string>("current_mode");

							if (mode == "full_control")
							{
								this.AccessMode = AccessMode.Open;
							}
							else if (mode == "moderated")
							{
								this.AccessMode = AccessMode.Moderated;
							}
							else if (mode == "runtime")
							{
								if (runningMode == "full_control")
								{
									this.AccessMode = AccessMode.RuntimeOpen;
								}
								else if (runningMode == "moderated")
								{
									this.AccessMode = AccessMode.RuntimeModerated;
								}
							}
						}
						break;

					case MessageType.unified_thumbnail_path:
						this.UnifiedThumbnailPath = args.GetValue<string>("path_sm");
						break;
				}
			}
			catch (Exception ex)
			{
				CrossUtility.Current.DebugLogger.Error(ex);
			}
		}

		/// <summary>
		/// IsOpened is set before Open's wait is released, so Open reads the new value. Connected
		/// also starts the keep-alive watcher on _eventCts.
		/// </summary>
		void SetWebSocketStatus(ConnectStatus status, bool isOpened, bool stopTimer, bool setAndNullARE, bool raiseOnOpened)
		{
			this.IsOpened = isOpened;
			ConnectStatus = status;
			OnStatusChanged(this, status);

			if (setAndNullARE)
			{
				SetAndNullAre();
			}

			if (stopTimer)
			{
				StopTimer();
			}

			if (raiseOnOpened)
			{
				OnOpened(this, EventArgs.Empty);
			}

			if (status == ConnectStatus.Connected)
			{
				Task.Factory.StartNew(() =>
				{
					CheckConnectionPeriodically(_eventCts.Token);
				}, _eventCts.Token);
			}
		}

		/// <summary>
		/// Polls every 5000 ms. For example, with the last message at 0 s, the check near 25 s
		/// finds a gap over 21500 ms, reports LostConnection and leaves the loop. Cancellation
		/// surfaces as an AggregateException from Wait and ends the loop without closing.
		/// </summary>
		void CheckConnectionPeriodically(CancellationToken cTocken)
		{
			int m_send_ka_interval = RECEIVER_TIMEOUT + 500;
			int seconds = 5000;

			while (true)
			{
				if (cTocken.IsCancellationRequested)
					break;

				try
				{
					Task.Delay(seconds, cTocken).Wait();

					var lastReceivedTime = new DateTime(Interlocked.Read(ref _lastIncomingMessageTimestamp));

					if (DateTime.UtcNow.Subtract(lastReceivedTime).TotalMilliseconds > m_send_ka_interval)
					{
						NotifyLosingConnection(ConnectionClosedIdentity.LostConnection);
						break;
					}
				}
				catch (AggregateException ex)
				{
					if (cTocken.IsCancellationRequested)
						break;

					CrossUtility.Current.DebugLogger.Error(ex);
				}
				catch (Exception ex)
				{
					if (cTocken.IsCancellationRequested)
						break;

					CrossUtility.Current.DebugLogger.Error(ex);
				}
			}

			// Not awaited; the close runs on its own once the watcher has reported the loss.
			if (!cTocken.IsCancellationRequested)
				Close(false);
		}

		/// <summary>
		/// Records the state in settings, runs the close handling (cancels the upload, raises
		/// Closed) and broadcasts a ConnectionClosedMessage. It does not close the socket; callers
		/// follow it with Close where needed.
		/// </summary>
		private void NotifyLosingConnection(ConnectionClosedIdentity connectionClosedIdentity, String username = "")
		{
			Settings.Current.IsConnectedToDevice = false;
			Data.Abstractions.Settings.Current.ConnectionClosedStatus = connectionClosedIdentity;

			WebSocket_Closed(this, connectionClosedIdentity);

			ConnectionClosedMessage closedMessage = new ConnectionClosedMessage()
			{
				DisconnectedByModeratorInfo = username,
				ConnectStatus = connectionClosedIdentity
			};
			CrossMessaging.Current.Send(closedMessage);
		}

		private async void WebSocket_Opened(object sender, EventArgs e)
		{
			// In this branch AccessCode is empty, so the status is Connecting either way.
			if (!string.IsNullOrEmpty(Password) && string.IsNullOrEmpty(AccessCode))
			{
				ConnectStatus = string.IsNullOrEmpty(AccessCode) ? ConnectStatus.Connecting : ConnectStatus.AccessCodeRequired;
			}
			else
			{
				ConnectStatus = ConnectStatus.Connecting;
			}

			// Asking for the model starts the handshake; the model reply continues it in
			// ProcessDataReceived.
			await SendMessage(MessageCenter.Message.GetModel(), true);
		}

		private void WebSocket_MessageReceived(object sender, WebSocketMessage e)
		{
			// The timestamp is stamped on arrival, before queueing, so a backlog in the loop
			// cannot trigger a false LostConnection.
			Interlocked.Exchange(ref _lastIncomingMessageTimestamp, DateTime.UtcNow.Ticks);

			QueueMessage(MessageDirection.DataReceived, e);
		}

		/// <summary>
		/// Any socket error ends the attempt. PasswordRequired, Unauthorized or a message
		/// containing "401" raise PasswordRequired; anything else raises Error. Open's wait is then
		/// released and it returns false.
		/// </summary>
		private void WebSocket_Error(object sender, WebSocketMessage e)
		{
			this.IsOpened = false;
			StopTimer();
			CancelFileUpload();

			CrossUtility.Current.DebugLogger.Trace(LogLevel.Error, e.Message);

			ConnectStatus = e.SocketStatus;

			if (e.SocketStatus == ConnectStatus.PasswordRequired)
			{
				OnPasswordRequired(this, new CredentialEventArgs() { ConnectStatus = e.SocketStatus });
			}
			else if (e.SocketStatus == ConnectStatus.Unauthorized)
			{
				OnPasswordRequired(this, new CredentialEventArgs() { ConnectStatus = e.SocketStatus });
			}
			else if (e.Message != null && e.Message.Contains("401"))
			{
				OnPasswordRequired(this, new CredentialEventArgs() { ConnectStatus = ConnectStatus.PasswordRequired });
			}
			else
			{
				OnError(this, new ErrorEventArgs(e.Message, e.SocketStatus));
			}

			SetAndNullAre();
		}

		private void WebSocket_Logged(object sender, WebSocketMessage e) => CrossUtility.Current.DebugLogger.Trace(LogLevel.Debug, e.Message);

		protected string GetConnectionUri(string ipAddress)
		{
			if (UseSSL)
			{
				return $"{PROTOCOL_SECURE_PREFIX}{ipAddress}{CONNECTION_SUFFIX}";
			}

			return $"{PROTOCOL_UNSECURE_PREFIX}{ipAddress}{CONNECTION_SUFFIX}";
		}

		/// <summary>
		/// Releases an awaiting Open once. Clearing the handle makes later calls no-ops, which is
		/// why Open re-checks for null right after WebSocket.Open.
		/// </summary>
		protected void SetAndNullAre()
		{
			if (ConnectionTimeoutWaitHandle != null)
			{
				ConnectionTimeoutWaitHandle.Set();
			}

			ConnectionTimeoutWaitHandle = null;
		}

		/// <summary>
		/// UnInit runs first so a repeated Open starts clean. The queue and wait handle exist
		/// before the socket handlers are attached, so early callbacks can queue.
		/// </summary>
		protected virtual async Task Init()
		{
			await UnInit();

			this.MessagingWaitHandle = new AutoResetEvent(false);

			_eventQueue = new Queue<WebSocketMessage>();
			_eventCts = new CancellationTokenSource();

			this.WebSocket = CrossWebSocket.CreateInstance();
			this.WebSocket.Resource = Resource;
			this.WebSocket.Logged += WebSocket_Logged;
			this.WebSocket.Error += WebSocket_Error;
			this.WebSocket.MessageReceived += WebSocket_MessageReceived;
			this.WebSocket.Opened += WebSocket_Opened;
			this.WebSocket.Closed += WebSocket_Closed;

			Task.Factory.StartNew(() =>
			{
				// Recreates the source if UnInit cleared it before the loop task started.
				if (_eventCts == null)
				{
					_eventCts = new CancellationTokenSource();
				}
				MessagingEventThreadProc(_eventCts.Token);
			});

			Timer = CrossUtility.Current.CreateTimerInstance();
			Timer.Elapsed += OnConnectTimerElapsed;
		}

		/// <summary>
		/// Each step has its own try, so one failure does not skip the rest. Cancelling first and
		/// then setting MessagingWaitHandle wakes the loop so it sees the cancellation and exits.
		/// </summary>
		protected async virtual Task UnInit()
		{
			try
			{
				if (_eventCts != null)
				{
					_eventCts.Cancel();
					_eventCts.Dispose();
					_eventCts = null;
				}
			}
			catch { }

			try
			{
				if (Timer != null)
				{
					Timer.Elapsed -= OnConnectTimerElapsed;
					Timer.Stop();
					Timer.Dispose();
					Timer = null;
				}
			}
			catch { }

			try
			{
				_eventQueue?.Clear();
			}
			catch { }
			finally
			{
				_eventQueue = null;
			}

			try
			{
				if (MessagingWaitHandle != null)
				{
					MessagingWaitHandle.Set();
					MessagingWaitHandle.Dispose();
				}
			}
			catch { }
			finally
			{
				MessagingWaitHandle = null;
			}

			try
			{
				if (WebSocket != null)
				{
					WebSocket.MessageReceived -= WebSocket_MessageReceived;
					WebSocket.Logged -= WebSocket_Logged;
					WebSocket.Error -= WebSocket_Error;
					WebSocket.Opened -= WebSocket_Opened;
					WebSocket.Closed -= WebSocket_Closed;
					WebSocket.Close();
				}
			}
			catch { }
			finally
			{
				WebSocket = null;

				if (_tokenClient != null)
				{
					_tokenClient.Dispose();
				}
				_tokenClient = null;
			}

			await Task.Delay(1);
		}

		/// <summary>
		/// Cancels only once. The registration in UploadFileAsync then aborts the web upload and
		/// releases its chunk wait.
		/// </summary>
		private void CancelFileUpload()
		{
			if (tokenSource != null)
			{
				if (!tokenSource.IsCancellationRequested)
				{
					tokenSource.Cancel();
					CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, string.Empty);
				}
			}
		}

		#endregion private methods

		#region Public methods

		/// <summary>
		/// Close this instance.
		/// </summary>
		public virtual async Task Close(bool waitForByeMessage = true)
		{
			// Without a bye wait, incoming messages are detached first so no bye is handled during
			// shutdown. The delete is only queued, and the 250 ms delay gives the loop time to
			// send it before UnInit clears the queue.
			try
			{
				if (WebSocket != null && WebSocket.IsOpen)
				{
					if (!waitForByeMessage)
					{
						WebSocket.MessageReceived -= WebSocket_MessageReceived;
					}
					await SendMessage(MessageCenter.Message.DeleteConnection(ConnectionID), true);
					await Task.Delay(250);
				}
			}
			catch (Exception ex)
			{
				CrossUtility.Current.DebugLogger.Trace(LogLevel.Error, ex.Message);
			}
			finally
			{
				if (!string.IsNullOrEmpty(AuthenticationToken))
				{
					await AuthToken(false);
				}

				// AuthToken(false) clears the token only on success, so this clears it after a
				// failed logout too.
				if (!string.IsNullOrEmpty(AuthenticationToken))
				{
					AuthenticationToken = string.Empty;
				}

				await UnInit();
				IsOpened = false;
			}
		}

		/// <summary>
		/// With a token only the session cookie and a fixed User-Agent are sent. Without one, Basic
		/// auth is added except on Android, where the headers stay empty. The task is already
		/// complete when returned.
		/// </summary>
		Task<Dictionary<string, string>> GetHeaders(string token)
		{
			var source = new TaskCompletionSource<Dictionary<string, string>>();

			var headers = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

			if (!string.IsNullOrEmpty(token))
			{
				headers.Add("Cookie", $"NortxeSession={token}");
				headers.Add("User-Agent", "user-agent");
			}
			else if (CrossDeviceInfo.Current.Platform != Platform.Android)
			{
				headers.Add("Authorization", Credentials.Basic(Username, Password));
			}

			source.SetResult(headers);

			return source.Task;
		}

		/// <summary>
		/// connecting=true logs in with Basic credentials and stores the token; false logs the
		/// current token out. Errors are only traced, so a failed login leaves the token empty and
		/// GetHeaders falls back to Basic auth.
		/// </summary>
		private async Task AuthToken(bool connecting)
		{
			if (_tokenClient == null)
			{
				_tokenClient = CrossNet.WebClient.Create(Username, Password, "", Resource, 10000);
			}

			if (_tokenClient == null)
			{
				return;
			}

			try
			{
				if (connecting)
				{
					AuthenticationToken = await _tokenClient.OpenAuthTokenAsync(new Uri(String.Format(AUTH_FORMAT, Hostname, AUTH_LOGIN)), Credentials.Basic(Username, Password));
					return;
				}
				await _tokenClient.CloseAuthTokenTaskAsync(new Uri(String.Format(AUTH_FORMAT, Hostname, AUTH_LOGOUT)), AuthenticationToken);
				AuthenticationToken = string.Empty;
			}
			catch (Exception ex)
			{
				CrossUtility.Current.DebugLogger.Trace(LogLevel.Error, ex.Message);
			}
		}

		/// <summary>
		/// Send the specified messageText.
		/// </summary>
		/// <param name="json">Message text.</param>
		public async Task SendMessage(string json, bool log = true)
		{
			// Blank messages are ignored. Send only queues, so this completes, and logs "SENT",
			// before the socket has sent anything.
			if (string.IsNullOrWhiteSpace(json))
				return;

			await Send(json);

			if (log)
			{
				CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, $"SENT: {json}");
			}
		}

		/// <summary>
		/// Open a connection to the specified address.
		/// </summary>
		public virtual async Task<bool> Open(string ipAddress, string username = "", string password = "", string accessCode = "", int connectTimeout = TEMPORARY_TIMEOUT)
		{
			// Stores the credentials and host for the later handshake, login and upload calls.
			if (string.IsNullOrWhiteSpace(ipAddress))
				return await Task.FromResult(false);

			ConnectTimeout = connectTimeout;
			Hostname = ipAddress;
			Username = username;
			Password = password;
			AccessCode = accessCode;
			Uri = GetConnectionUri(ipAddress);

			await Init();

			await AuthToken(true);
			// A login timeout ends Open with false. Init has already created the socket, but it is
			// never opened.
			if (_tokenClient.DidTimeout)
			{
				ConnectStatus = ConnectStatus.Timeout;
				OnStatusChanged(this, ConnectStatus.Timeout);
				return false;
			}

			Dictionary<string, string> headers = await GetHeaders(AuthenticationToken);

			// Created before the timer starts and the socket opens, so every release path (reply,
			// error, timeout) finds it.
			ConnectionTimeoutWaitHandle = new AsyncAutoResetEvent();
			Timer.Start(ConnectTimeout, false);
			WebSocket.Open(Uri, SUB_PROTOCOL, username, password, headers, connectTimeout);

            if (ConnectionTimeoutWaitHandle == null)
				return false;

			// Returns once a handshake reply, an error or the timer releases the handle; IsOpened
			// then holds the outcome.
			await ConnectionTimeoutWaitHandle.WaitAsync();

			return IsOpened;
		}

		/// <summary>
		/// Send the specified message.
		/// </summary>
		/// <param name="json">Message Text.</param>
		public virtual async Task Send(string json)
		{
			// Queued rather than sent directly, so sends keep order with message handling on the
			// loop thread.
			QueueMessage(MessageDirection.DataSent, json);
		}

		/// <summary>
		/// Sends the stream to the device's upload path in chunks of UPLOAD_CHUNK_SIZE bytes, each a
		/// form upload of the web client under the given file name. The next chunk goes only
		/// after the device's write_file reply releases SendChunkWaitHandle, so the task ends once the
		/// last chunk is acknowledged. The caller's token or a closed socket (CancelFileUpload) stops
		/// it; a failed chunk ends it.
		/// </summary>
		public async Task UploadFileAsync(Stream mediaStream, string fileName, long size, CancellationToken cancellationToken)
		{
			// Stored in the field so a socket close or error can cancel this upload through
			// CancelFileUpload.
			tokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
			var chunkAcknowledged = SendChunkWaitHandle = new AsyncAutoResetEvent();
			var config = new UploadConfig
			{
				Address = new Uri(PROTOCOL_SECURE_PREFIX + Hostname + UploadPath),
				RemotePath = UploadPath,
				Filename = fileName,
				FileLength = size,
				ChunkSizeRequest = UPLOAD_CHUNK_SIZE,
				ChunkMethod = UploadChunkMethod.ChunkedWebClient
			};
			var chunk = new byte[config.ChunkSizeRequest];
			TaskCompletionSource<IUploadDataCompletedEventArgs> chunkSent = null;

			using (var client = CrossNet.WebClient.Create(Username, Password, AuthenticationToken, Resource, 10000))
			using (tokenSource.Token.Register(() => { client.CancelUploadFormDataAsync(); chunkAcknowledged.Set(); }))
			{
				// Completes the source of the chunk in flight; a fresh source is made before each
				// chunk.
				client.UploadDataCompleted += (s, e) => chunkSent.TrySetResult(e);
				for (long sent = 0; sent < size && !tokenSource.IsCancellationRequested;)
				{
					// Reads no more than what remains: for size 40000 the chunks are 16384, 16384
					// and 7232 bytes. A short stream ends the loop early.
					int read = await mediaStream.ReadAsync(chunk, 0, (int)Math.Min(chunk.Length, size - sent));
					if (read == 0)
						break;

					chunkSent = new TaskCompletionSource<IUploadDataCompletedEventArgs>();
					client.UploadFormDataAsync(config, new MemoryStream(chunk, 0, read));
					var result = await chunkSent.Task;
					// A failed or cancelled chunk ends the upload quietly, without an exception.
					if (result.Error != null || result.Cancelled)
						break;

					sent += read;
					// Waits for the device's write_file reply, or for the cancellation
					// registration to set the event.
					await chunkAcknowledged.WaitAsync();
				}
			}
		}

		/// <summary>
		/// Each wake-up drains the queue. The count is re-read after every dequeue, so messages
		/// added during the drain are handled in the same pass. The loop ends on cancellation or on
		/// any exception, for instance once UnInit has disposed the wait handle.
		/// </summary>
		protected virtual void MessagingEventThreadProc(CancellationToken ct)
		{
			int queueCount = 0;
			try
			{
				while (MessagingWaitHandle.WaitOne())
				{
					if (ct.IsCancellationRequested)
						return;

					MessagingWaitHandle.Reset();

					lock (_eventQueue)
					{
						queueCount = _eventQueue.Count;
					}

					while (queueCount > 0)
					{
						WebSocketMessage e = new WebSocketMessage(MessageDirection.DataReceived, string.Empty);
						MessageDirection direction = MessageDirection.DataReceived;

						lock (_eventQueue)
						{
							if (queueCount > 0)
							{
								e = _eventQueue.Dequeue();
								direction = e.Direction;
								queueCount = _eventQueue.Count;
							}
						}

						if (direction == MessageDirection.DataReceived)
						{
							ProcessDataReceived(e);
						}
						else if (direction == MessageDirection.DataSent)
						{
							ProcessDataSent(e);
						}

						if (ct.IsCancellationRequested)
							return;
					}
				}
			}
			catch (Exception ex)
			{
				CrossUtility.Current.DebugLogger.Error(ex);
			}
		}

		/// <summary>
		/// A settings entry with the exact key wins. Otherwise "video", "images" or "audio" (any
		/// case) fall back to the built-in lists, and other keys give an empty array.
		/// </summary>
		private string[] GetMediaTypes(string mediaType)
		{
			string[] mediaTypes = null;
			if (Settings.Current.SupportedMediaTypes.ContainsKey(mediaType))
			{
				mediaTypes = Settings.Current.SupportedMediaTypes[mediaType].ToArray();
			}
			else if (string.Compare(mediaType, "video", true) == 0)
			{
				mediaTypes = CrossMedia.Supported.Video;
			}
			else if (string.Compare(mediaType, "images", true) == 0)
			{
				mediaTypes = CrossMedia.Supported.Image;
			}
			else if (string.Compare(mediaType, "audio", true) == 0)
			{
				mediaTypes = CrossMedia.Supported.Audio;
			}
			else
			{
				mediaTypes = new List<string>(0).ToArray();
			}

			return mediaTypes;
		}

		/// <summary>
		/// Matches the file name's ending case-insensitively against each entry and returns the
		/// first match upper-cased.
		/// </summary>
		private Tuple<bool, string> IsVideoType(string fileName)
		{
			var mediaType = GetMediaTypes("video").Where(s => fileName.ToLower().EndsWith(s.ToLower())).FirstOrDefault();

			if (!string.IsNullOrEmpty(mediaType))
			{
				return new Tuple<bool, string>(true, mediaType.ToUpper());
			}

			return new Tuple<bool, string>(false, string.Empty);
		}

		private Tuple<bool, string> IsImageType(string fileName)
		{
			var mediaType = GetMediaTypes("images").Where(s => fileName.ToLower().EndsWith(s.ToLower())).FirstOrDefault();

			if (!string.IsNullOrEmpty(mediaType))
			{
				return new Tuple<bool, string>(true, mediaType.ToUpper());
			}

			return new Tuple<bool, string>(false, string.Empty);
		}

		/// <summary>
		/// Video is checked before image. For a file whose name ends in the video list entry "mp4",
		/// the result is "VID_" + timestamp + ".MP4". Files that match neither list are logged as a
		/// warning and give an empty string.
		/// </summary>
		public string GetUniqueFileName(string fileName)
		{
			Tuple<bool, string> isVideoFile = IsVideoType(fileName);
			Tuple<bool, string> isImageFile = IsImageType(fileName);

			// "yyy" prints at least three year digits, so current years appear with four.
			string timestamp = DateTime.Now.ToString("yyyMMdd_HHmmss", CultureInfo.InvariantCulture);
			if (isVideoFile.Item1)
			{
				return "VID_" + timestamp + "." + isVideoFile.Item2;
			}
			else if (isImageFile.Item1)
			{
				return "IMG_" + timestamp + "." + isImageFile.Item2;
			}
			var errorMessage = $"GetUniqueFileName() failed, orininal filenmae:{fileName}";
			CrossUtility.Current.DebugLogger.Trace(LogLevel.Warning, errorMessage);
			return string.Empty;
		}
		#endregion Public methods
	}
}
