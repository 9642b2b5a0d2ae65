/*
 * Keeps a client-side model of a live session (connections, streams, and audio/video ports)
 * current from websocket messages and raises typed events when it changes. Initialize subscribes
 * WebSocket_MessageReceived to the socket. Each message is routed by its MessageType, and most
 * object payloads are handed to DeserializeJson, which builds the model objects and adds them to
 * one of three containers. The query methods (participant lists, GetContents, stream and URI
 * lookups) read those same containers. Batch "details" messages create their container on first
 * use, so queries return empty results until the matching batch arrives. Dispose, which also runs
 * on a websocket error, clears all three containers and detaches the handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Newtonsoft.Json;

using Sharelink.Data.Abstractions;

using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Infrastructure.Helpers;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Plugin;
using Sharelink.Plugin.Utility;
using Sharelink.Toolkit.Wrapper.WebSocket;

namespace Sharelink.Infrastructure.Model
{
    using Newtonsoft.Json.Linq;
    using Sharelink.Data.Abstractions.EventArgs;
    using System.Threading.Tasks;

    /// <summary>
    /// Session state is split over three containers: sessionInfo holds connections,
    /// sessionconnection holds streams, and sessionstream holds audio and video ports. Each public
    /// event is a wrapper over a private backing event, and each protected raiser always passes
    /// this as the sender, whatever sender it is given.
    /// </summary>
    public class DataParent: IDataParent, IDisposable
    {
        #region Events
#pragma warning disable 0067
        /// <summary>
        /// Raised with true when an hdmi_player connection is added or changed, and with false when
        /// that connection is removed.
        /// </summary>
        public event EventHandler<Boolean> HdmiWindowUpdated
        {
            add { _hdmiplayerupdate += value; }
            remove { _hdmiplayerupdate -= value; }
        }
        /// <summary>
        /// Raised only from the WebShareAuthMode and IsWebShareDisabled setters, and only when the
        /// value actually changes.
        /// </summary>
        public event EventHandler WebShareConfigChangedEventHandler
        {
            add { _webShareConfigChangedEventHandler += value; }
            remove { _webShareConfigChangedEventHandler -= value; }
        }
        /// <summary>
        /// Raised with the boolean payload of play_full_screen_hdmi and full_screen_hdmi_details
        /// messages.
        /// </summary>
        public event EventHandler<Boolean> FullScreenUpdated
        {
            add { _fullscreenupdate += value; }
            remove { _fullscreenupdate -= value; }
        }
        /// <summary>
        /// Always passes the single cached HdmiInDetails instance, so subscribers get the same
        /// object that later notifications modify in place.
        /// </summary>
        public event EventHandler<IHdmiInDetails> HdmiInDetailsUpdated
        {
            add { _hdmiInDetailsUpdated += value; }
            remove { _hdmiInDetailsUpdated -= value; }
        }
        /// <summary>
        /// Raised for both stream_count and global_streams_count messages, with the count parsed
        /// from the message's value string.
        /// </summary>
        public event EventHandler<Int32> GlobalStreamCountUpdated
        {
            add { _globalstreamupdate += value; }
            remove { _globalstreamupdate -= value; }
        }
        public event EventHandler<Int32> LocalStreamCountUpdated
        {
            add { _localstreamupdate += value; }
            remove { _localstreamupdate -= value; }
        }

        /// <summary>
        /// Carries Init after a video-port batch, Add, Remove, Muted, UnMuted, or
        /// CoordinateChanged; the stream may be null for Init and for mute or coordinate changes on
        /// a port that has no known stream.
        /// </summary>
        public event EventHandler<IStreamChangedEventArgs> StreamChanged
        {
            add { _streamChanged += value; }
            remove { _streamChanged -= value; }
        }
        /// <summary>
        /// Carries ConnectionDataInitiated, Pending, Approved, Disconnected, or
        /// ParticipantNameChanged, depending on which message produced it.
        /// </summary>
        public event EventHandler<IConnectionUpdateEventArgs> ConnectionUpdated
        {
            add { _connectionupdate += value; }
            remove { _connectionupdate -= value; }
        }
        /// <summary>
        /// Raised with the raw access-mode string from access_mode_changed_notification, whatever
        /// its value.
        /// </summary>
        public event EventHandler<string> CurrentModeChanged
        {
            add { _currentModeChanged += value; }
            remove { _currentModeChanged -= value; }
        }
#pragma warning restore 0067
        private event EventHandler<Boolean> _hdmiplayerupdate;
        private event EventHandler<IHdmiInDetails> _hdmiInDetailsUpdated;
        private event EventHandler<IConnectionUpdateEventArgs> _connectionupdate;
        private event EventHandler<IStreamChangedEventArgs> _streamChanged;
        private event EventHandler<bool> _fullscreenupdate;
        private event PlayerStatusChangedEventHandler _onStreamPlayerStatusChanged;
        private event EventHandler<Int32> _globalstreamupdate;
        private event EventHandler<Int32> _localstreamupdate;
        private event EventHandler<string> _currentModeChanged;
        /// <summary>
        /// The sender parameter is ignored; this is always passed on as the sender.
        /// </summary>
        protected virtual void OnHdmiWindowUpdate(object sender, bool e)
        {
            this._hdmiplayerupdate?.Invoke(this, e);
        }
        protected virtual void OnFullScreenUpdate(object sender, bool isFullScreen) {
            this._fullscreenupdate?.Invoke(this, isFullScreen);
        }
        protected virtual void OnHdmiInDetailsUpdated(object sender, IHdmiInDetails hdmiInDetails) {
            this._hdmiInDetailsUpdated?.Invoke(this, hdmiInDetails);
        }
        protected virtual void OnConnectionUpdate(object sender, IConnectionUpdateEventArgs e)
        {
            this._connectionupdate?.Invoke(this, e);
        }
        /// <summary>
        /// Fed by stream_player_status_changed messages once their payload deserializes into a
        /// PlayerStatus.
        /// </summary>
        public event PlayerStatusChangedEventHandler OnStreamPlayerStatusChanged
        {
            add { _onStreamPlayerStatusChanged += value; }
            remove { _onStreamPlayerStatusChanged -= value; }
        }
        protected virtual void StreamPlayerStatusChanged(object sender, IStreamPlayerStatusChangedEventArg playerStatus) {
            this._onStreamPlayerStatusChanged?.Invoke(this, playerStatus);
        }

        protected virtual void OnGlobalStreamUpdate(object sender, Int32 stream_update)
        {
            this._globalstreamupdate?.Invoke(this, stream_update);
        }

        protected virtual void OnLocalStreamUpdate(object sender, Int32 stream_update)
        {
            this._localstreamupdate?.Invoke(this, stream_update);
        }

        protected virtual void OnStreamChanged(object sender, IStreamChangedEventArgs streamChangedEventArgs)
        {
            this._streamChanged?.Invoke(this, streamChangedEventArgs);
        }

        protected virtual void OnCurrentModeChanged(object sender, string currentMode)
        {
            this._currentModeChanged?.Invoke(this, currentMode);
        }
        #endregion

        /// <summary>
        /// Stays null until the first hdmi_details message arrives; the HDMI status, enable, and
        /// name notifications are dropped while it is null.
        /// </summary>
        private IHdmiInDetails HdmiInDetails;
        /// <summary>
        /// Connection container; created lazily by session_connections_details or
        /// connection_changed and cleared by Dispose.
        /// </summary>
        private SessionInfo sessionInfo = null;
        /// <summary>
        /// Despite its type name, this instance is the container that stream items are added to and
        /// looked up in, keyed by stream Id.
        /// </summary>
        private SessionConnection sessionconnection = null;
        /// <summary>
        /// Despite its type name, this instance holds the audio and video port items; GetContents
        /// and the mute and coordinate handlers search it for ISessionVideoPorts.
        /// </summary>
        private SessionStream sessionstream = null;
        /// <summary>
        /// Shared out-target for TryGetValue in the message handler; it is reset at the start of
        /// each message so a value from an earlier message is never reused.
        /// </summary>
        JToken valueToken = null;
        #region Properties
        /// <summary>
        /// Taken only in Dispose, around detaching the handler and clearing _webSocket.
        /// </summary>
        private object _lockObj = new object();
        private EventHandler _webShareConfigChangedEventHandler;
        private IWebSocketWrapper _webSocket = null;
        private bool _isWebShareDisabled = true;
        private WebShareAuthMode _webShareAuthMode = WebShareAuthMode.none;
        /// <summary>
        /// Set from web_share_auth_mode messages. Assigning the current value raises nothing, so
        /// repeated identical messages produce a single notification.
        /// </summary>
        public WebShareAuthMode WebShareAuthMode
        {
            get
            {
                return _webShareAuthMode;
            }

            set
            {
                if (_webShareAuthMode != value)
                {
                    _webShareAuthMode = value;
                    OnWebShareConfigChanged(this, new EventArgs());
                }
            }
        }
        private void OnWebShareConfigChanged(object sender, System.EventArgs e)
        {
            this._webShareConfigChangedEventHandler?.Invoke(this, e);
        }
        /// <summary>
        /// Starts as true, so the first web_share_disabled message carrying true raises no change
        /// event.
        /// </summary>
        public bool IsWebShareDisabled
        {
            get
            {
                return _isWebShareDisabled;
            }

            set
            {
                if (_isWebShareDisabled != value)
                {
                    _isWebShareDisabled = value;
                    OnWebShareConfigChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Always yields WebShareAuthMode.none. The awaited task returns nothing that is used.
        /// </summary>
        private async Task<WebShareAuthMode> GetWebShareAuthMode()
        {
            WebShareAuthMode res = WebShareAuthMode.none;
            await Task.Run(() =>
            {
                return string.Empty;
            });
            return res;
        }
        #endregion Properties

        #region constructors

        /// <summary>
        /// Does no setup; Initialize must be called with a socket before any state is built.
        /// </summary>
        public DataParent()
        {
        }
        #endregion constructors

        #region methods
        
        /// <summary>
        /// Pending means IsApproved is false. The result is a deferred LINQ query, so the filter
        /// runs when the caller enumerates it, not inside this try block.
        /// </summary>
        public IEnumerable<ISessionConnection> GetPendingParticipantList()
        {
            // No connection batch or change has arrived yet, so there is no one to list.
            if (sessionInfo == null)
            {
                return new List<SessionConnection>();
            }
            try
            {
                var participants = sessionInfo.GetItems().OfType<SessionConnection>().Where(x => !x.IsApproved);
                return participants;
            }
            catch (Exception ex)
            {
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Trace, ex.Message);
                return new List<SessionConnection>();
            }
        }

        /// <summary>
        /// Returns approved connections other than the hdmi_player one. Like the pending list, the
        /// result is deferred and evaluated on enumeration.
        /// </summary>
        public IEnumerable<ISessionConnection> GetConnectedParticipantList()
        {
            if (sessionInfo == null)
            {
                return new List<SessionConnection>();
            }
            try
            {
                var participants = sessionInfo.GetItems().OfType<SessionConnection>().Where(x => x.IsApproved && x.Type != ConnectionOriginType.hdmi_player);
                var hdmiInConn = participants.Where(c=> c.Type == ConnectionOriginType.hdmi_player).FirstOrDefault();
                if (hdmiInConn != null && hdmiInConn.Profile != null)
                {
                    hdmiInConn.Profile.UserName = "HDMI Window";
                }
                return participants;
            }
            catch (Exception ex)
            {
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Trace, ex.Message);
                return new List<SessionConnection>();
            }
        }

        /// <summary>
        /// Filters on IsModerator only, so a moderator who is not yet approved is still listed.
        /// There is no try block here, unlike the sibling list methods.
        /// </summary>
        public IEnumerable<ISessionConnection> GetConnectedModeratorList()
        {
            if (sessionInfo == null)
            {
                return new List<SessionConnection>();
            }
            var participants = sessionInfo.GetItems().OfType<SessionConnection>().Where(x => x.IsModerator && x.Type != ConnectionOriginType.hdmi_player);
            return participants;
        }

        /// <summary>
        /// Builds one (display name, quadrant, stream) entry per stream whose video port is
        /// unmuted. Layout positions come from PositionHelper over the unmuted ports. Any
        /// exception, for example when ports exist but the stream container was never created, is
        /// logged and yields an empty list.
        /// </summary>
        public List<Tuple<string, QuadrantPosition, ISessionStream>> GetContents()
        {
            try
            {
                // Nothing can be laid out until at least one video port has been received.
                if (sessionstream != null && sessionstream.GetItems().OfType<ISessionVideoPorts>().Count()>0)
                {
                    var streams = sessionconnection.GetItems().OfType<ISessionStream>();
                    // Counts unmuted ports; for example, with 3 ports of which 1 is muted, the
                    // count is 2 and at most 2 entries can be produced.
                    var unmutedForwardingStreamscount = sessionstream.GetItems()
                        .OfType<ISessionVideoPorts>().ToList().Where(v => !v.MuteFlag).ToList().Count;

                    List<Tuple<string, QuadrantPosition, ISessionStream>> positions = new List<Tuple<string, QuadrantPosition, ISessionStream>>();
                    // If every port is muted or no streams are known, the empty positions list is
                    // returned.
                    if (unmutedForwardingStreamscount > 0 && streams != null && streams.Count() > 0)
                    {
                        var playingVideoStream = sessionstream.GetItems().OfType<ISessionVideoPorts>().ToList().Where(v => v.MuteFlag == false).ToList();
                        var assignedPositions = PositionHelper.GetStreamPositions(playingVideoStream);
                        var connections = GetConnectedParticipantList();
                        foreach (var stream in streams)
                        {
                            // Only approved, non-HDMI connections are searched, so a stream from a
                            // pending participant has no match here.
                            SessionConnection participant = connections.Where(c => c.Id == stream.ConnectionId).FirstOrDefault() as SessionConnection;
                            // A stream without a matching participant is skipped unless its URI
                            // template contains "hdmi"; those are still shown under the fixed HDMI
                            // name.
                            if (participant == null)
                            {
                                if (stream?.AsyncUriTemplate.Contains("hdmi") != true)
                                {
                                    continue;
                                }
                            }
                            string username = "";
                            if (stream.AsyncUriTemplate.Contains("hdmi"))
                            {
                                username = "HDMI Window";
                            }
                            else
                            {
                                username = participant?.Profile.UserName;
                            }
                          
                            // A stream is tied to its port through stream.VideoPortId matched
                            // against the port Id.
                            var forwardingstream =
                                sessionstream.GetItems().OfType<ISessionVideoPorts>()
                                    .Where(vp => vp.Id == stream.VideoPortId)
                                    .FirstOrDefault();
                            // If PositionHelper gave no position for this stream Id,
                            // FirstOrDefault yields a default pair and its default Value is used.
                            var position = assignedPositions.Where(p => p.Key == stream.Id).FirstOrDefault();
                            // A stream whose port is missing or muted is left out of the result.
                            if (forwardingstream?.MuteFlag == false)
                            {
                                positions.Add(new Tuple<string, QuadrantPosition, ISessionStream>(username, position.Value, stream));
                            }
                        }
                    }
                    return positions.ToList();
                }
                return new List<Tuple<string, QuadrantPosition, ISessionStream>>();
            }
            catch (Exception ex)
            {
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Trace, "Exception caught in DataParent.GetContents(): " + ex.Message);
                return new List<Tuple<string, QuadrantPosition, ISessionStream>>();
            }
        }
        /// <summary>
        /// Returns an empty pair (null key and value) when the stream Id is unknown. The key is the
        /// owner's user name, or null when the owner is not an approved, non-HDMI connection.
        /// Unlike GetContents, this has no try block.
        /// </summary>
        public KeyValuePair<string, ISessionStream> GetStreamById(int streamId)
        {
            var stream = sessionconnection.GetItems().OfType<ISessionStream>().Where(s => s.Id == streamId).FirstOrDefault();
            if (stream == null)
            {
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Trace, "Error in GetStreamById(): could not find stream.");
                return new KeyValuePair<string, ISessionStream>();
            }
            var connections = GetConnectedParticipantList();
            SessionConnection participant = connections.Where(c => c.Id == stream.ConnectionId).FirstOrDefault() as SessionConnection;
            return new KeyValuePair<string, ISessionStream>(participant?.Profile.UserName, stream);
        }

        /// <summary>
        /// Returns an empty string when there is no connection container, no such connection, or no
        /// profile or name, and also on any exception.
        /// </summary>
        public string GetUsernameByConnectionId(int connectionId)
        {
            try
            {
                if (sessionInfo == null)
                {
                    return string.Empty;
                }
                SessionConnection sessionChangedConn = sessionInfo.GetItems().OfType<SessionConnection>().Where(x => x.Id == connectionId).FirstOrDefault();
                return sessionChangedConn?.Profile?.UserName ?? string.Empty;
            }
            catch (Exception ex)
            {
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Trace, ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// An unknown Id returns the enum's zero value through ?? 0, while an exception, including
        /// a null sessionInfo, returns ConnectionOriginType.NONE.
        /// </summary>
        public ConnectionOriginType GetConnectionTypeByConnectionId(int connectionId)
        {
            try
            {
                SessionConnection sessionChangedConn = sessionInfo.GetItems().OfType<SessionConnection>().Where(x => x.Id == connectionId).FirstOrDefault();
                return sessionChangedConn?.Type ?? 0;
            }
            catch (Exception ex)
            {
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Trace, ex.Message);
                return ConnectionOriginType.NONE;
            }
        }

        /// <summary>
        /// tappedQuadrantIndex is 1-based and indexes the stream container in its enumeration
        /// order: a tap on quadrant 1 reads ElementAt(0). A value of 0 or past the stream count
        /// makes ElementAt throw ArgumentOutOfRangeException, which is not caught here.
        /// </summary>
        public string GetSelectedStreamURI(int tappedQuadrantIndex, int connectionId, Role role = Role.Moderator)
        {
            if (sessionstream != null && sessionstream.GetItems().OfType<ISessionVideoPorts>().Count() > 0)
            {
                // A moderator may open any quadrant's stream; other roles get the URI only when
                // the stream belongs to their own connectionId, and an empty string otherwise.
                if (role == Role.Moderator)
                {
                    var stream = sessionconnection.GetItems().OfType<ISessionStream>().ElementAt(tappedQuadrantIndex - 1);
                    return stream?.AsyncUriTemplate;
                }
                var selectedStream = sessionconnection.GetItems().OfType<ISessionStream>().ElementAt(tappedQuadrantIndex - 1);
                if (selectedStream.ConnectionId == connectionId)
                {
                    return selectedStream?.AsyncUriTemplate;
                }
                return String.Empty;
            }
            return String.Empty;
        }
        /// <summary>
        /// Turns one JSON object into a model item and adds it to the container that matches the
        /// message type. Items with an Id of zero or below are ignored. Any exception, including a
        /// null container, is logged and the item is dropped without raising events.
        /// </summary>
        private void DeserializeJson(string valueToken, Sharelink.Data.Abstractions.Websocket.MessageType m)
        {
            try
            {
                switch (m)
                {
                    case Sharelink.Data.Abstractions.Websocket.MessageType.session_connections_details:
                        // Used for each element of the initial connection batch; each stored
                        // connection raises ConnectionDataInitiated, with no pending or approval
                        // checks.
                        ISessionConnection connection = JsonConvert.DeserializeObject<SessionConnection>(valueToken);
                        if (connection.Id > 0)
                        {
                            // HDMI connections get the fixed display name before storage, so lists
                            // and lookups show "HDMI Window" rather than the name the server sent.
                            if (connection.Type == ConnectionOriginType.hdmi_player)
                            {
                                var hdmiProfile = (connection as SessionConnection)?.Profile;
                                if (hdmiProfile != null)
                                {
                                    hdmiProfile.UserName = "HDMI Window";
                                }
                                OnHdmiWindowUpdate(this,true);
                            }
                            sessionInfo.Add(connection);
                            OnConnectionUpdate(this, new ConnectionUpdateEventArgs
                            {
                                ConnectionStatus = ParticipantConnectionStatus.ConnectionDataInitiated,
                            });
                        }
                        break;

                    case Sharelink.Data.Abstractions.Websocket.MessageType.connection_changed:
                        // Single-connection update; after it is stored, approval is read back from
                        // whichever item the container now returns for that Id.
                        SessionConnection sessionChangedConn = JsonConvert.DeserializeObject<SessionConnection>(valueToken);
                        if (sessionChangedConn.Id > 0)
                        {
                            if (sessionChangedConn.Type == ConnectionOriginType.hdmi_player)
                            {
                                var changedProfile = sessionChangedConn?.Profile;
                                if (changedProfile != null)
                                {
                                    changedProfile.UserName = "HDMI Window";
                                }
                                OnHdmiWindowUpdate(this,true);
                            }
                            sessionInfo.Add(sessionChangedConn);
                            var isapproved = (sessionInfo.GetItems()
                                .Where(s => s.Id == sessionChangedConn.Id)
                                .FirstOrDefault() as SessionConnection).IsApproved;
                            // Only unapproved connections trigger the Pending event and the
                            // moderator notification; approved ones are stored silently.
                            if (!isapproved)
                            {
                                // An empty name becomes "unknown", so the notification Id for
                                // connection 7 with no name is "unknown_7".
                                var participant = string.IsNullOrEmpty(sessionChangedConn.Profile.UserName)? "unknown": sessionChangedConn.Profile.UserName;
                                OnConnectionUpdate(this, new ConnectionUpdateEventArgs
                                {
                                    ConnectionStatus = ParticipantConnectionStatus.Pending,
                                    ConnectionID = sessionChangedConn.Id,
                                    ConnectionAge = sessionChangedConn.Age,
                                    ParticipantName = participant
                                });

                                // Only a device whose own credentials hold the Moderator role
                                // shows the join-request notification; other roles still get the
                                // Pending event.
                                if(Locator.Current.ConnectDeviceService.Device.Credentials.Role == Role.Moderator)
                                {
                                    // The moderator is notified of a participant joining
                                    var notification = new LocalNotification()
                                    {
                                        Title = "Someone wants to join this session",
                                        Body = participant,
                                        Id = string.Format("{0}_{1}", participant, sessionChangedConn.Id),
                                        ConnectIdentity = sessionChangedConn.Id
                                    };
                                    CrossNotify.Current.ShowPendingUserNotification(sessionChangedConn.Id, 0.1, notification);
                                }
                            }
                        }
                        break;

                    case Sharelink.Data.Abstractions.Websocket.MessageType.session_streams_details:
                    case Sharelink.Data.Abstractions.Websocket.MessageType.stream_changed:
                        // Both the initial stream batch and single stream changes land here. Only
                        // stream_changed can raise Add, so the batch relies on the Init event sent
                        // after the video-port batch.
                        ISessionStream sessionCurrentStream = JsonConvert.DeserializeObject<SessionStream>(valueToken);
                        if (sessionCurrentStream.Id > 0)
                        {
                            sessionconnection.Add(sessionCurrentStream);
                            // Add fires only for an approved stream whose video port (matched by
                            // stream_id) is already known and unmuted. A stream whose port arrives
                            // later, or is muted, produces no event here.
                            if (m != MessageType.session_streams_details && sessionCurrentStream.IsApproved)
                            {
                                var videoPort = sessionstream.GetItems()
                                        .OfType<ISessionVideoPorts>().ToList().Where(v => v.stream_id == sessionCurrentStream.Id).FirstOrDefault();
                               if(videoPort !=null && !videoPort.MuteFlag)
                               OnStreamChanged(this, new StreamChangedEventArgs(sessionCurrentStream, StreamChangedStatus.Add));
                            }
                           
                        }
                        break;

                    case Sharelink.Data.Abstractions.Websocket.MessageType.session_audio_port_details:
                    case Sharelink.Data.Abstractions.Websocket.MessageType.audio_port_changed:
                        // Audio ports share the port container with video ports; no event is
                        // raised for them.
                        ISessionPort audiosessionCurrentStream = JsonConvert.DeserializeObject<SessionAudioPorts>(valueToken);
                        if (audiosessionCurrentStream.Id > 0)
                        {
                            sessionstream.Add(audiosessionCurrentStream);
                        }
                        break;

                    case Sharelink.Data.Abstractions.Websocket.MessageType.session_video_port_details:
                    case Sharelink.Data.Abstractions.Websocket.MessageType.video_port_changed:
                        // Video ports are stored without an event; the Init event for the batch is
                        // raised by the caller after every element has been added.
                        ISessionPort sessionCurrentStreamvideo = JsonConvert.DeserializeObject<SessionVideoPorts>(valueToken);
                        if (sessionCurrentStreamvideo.Id > 0)
                        {
                            sessionstream.Add(sessionCurrentStreamvideo);
                        }
                        break;

                    default:
                        // Reached for any message type other than those listed above.
                        CrossUtility.Current.DebugLogger.Trace(LogLevel.Trace, "Deserialization Class does not exist.Please add a new case");
                        break;

                }
            }
            catch (Exception ex)
            {
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Trace, ex.Message);
            }
        }

        #region clean service
        /// <summary>
        /// Clears all three containers so queries return empty results, then detaches the message
        /// handler. The null check is repeated inside the lock so that two concurrent Dispose calls
        /// unsubscribe only once. A later Initialize call is needed to receive messages again.
        /// </summary>
        public void Dispose()
        {
            sessionInfo = null;
            sessionconnection = null;
            sessionstream = null;
            if(_webSocket!=null)
            {
                lock (_lockObj)
                {
                    if (_webSocket != null)
                    {
                        _webSocket.MessageReceived -= WebSocket_MessageReceived;
                        _webSocket = null;
                    }
                }
            }
        }
        /// <summary>
        /// Replaces the socket reference without detaching a previously subscribed socket. Calling
        /// this twice on the same socket subscribes the handler twice.
        /// </summary>
        public void Initialize(IWebSocketWrapper webSocket)
        {
            _webSocket = webSocket;
            _webSocket.MessageReceived += WebSocket_MessageReceived;
        }

        /// <summary>
        /// Returns true, after logging an error, when no hdmi_details message has been received
        /// yet; callers then drop their notification.
        /// </summary>
        private bool CheckHdmiInDetails_Null()
        {
            if (this.HdmiInDetails == null) {
                CrossUtility.Current.DebugLogger.Error(new NullReferenceException("'HdmiInDetails' object inside the DataParent is Null!"));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Routes one websocket message by type. The event args must be the toolkit's
        /// MessageEventArgs, whose pre-parsed JObject is read; a null parsed object ends
        /// processing. Batch cases create their container first, and change cases treat an empty
        /// value as a removal whose Id is the last URI segment.
        /// </summary>
        private void WebSocket_MessageReceived(object sender, IMessageEventArgs e)
        {
            JObject message = (e as Sharelink.Toolkit.Wrapper.MessageEventArgs).ParsedJobject;
            if (message == null)
            {
                return;
            }
            valueToken = null;
            MessageType m = e.MessageType;
            switch (m)
            {
                case MessageType.web_share_auth_mode:
                    WebShareAuthMode mode = WebShareAuthMode.none;
                    // On a failed parse Enum.TryParse leaves mode at the enum default, so the
                    // setter may still switch the mode to that default.
                    Enum.TryParse(e.GetValue<string>("id"), out mode);
                    WebShareAuthMode = mode;
                    break;
                case MessageType.web_share_disabled:
                    IsWebShareDisabled = e.GetValue<bool>("id");
                    break;
                case MessageType.session_connections_details:
                    if (this.sessionInfo == null)
                    {
                        this.sessionInfo = new SessionInfo();
                    }
                    // An empty batch is skipped; otherwise each element is deserialized and stored
                    // separately.
                    if (message.TryGetValue("value", out valueToken) && valueToken.Count() > 0)
                    {
                        foreach (var value in (JContainer)valueToken)
                        {
                            DeserializeJson(value.ToString(), m);
                        }
                    }
                    break;
                // Both HDMI full-screen message types carry a bare boolean that is passed straight
                // through.
                case MessageType.play_full_screen_hdmi:
                case MessageType.full_screen_hdmi_details:
                    if (message.TryGetValue("value", out valueToken))
                    {
                        OnFullScreenUpdate(this, valueToken.Value<bool>());
                    }
                    break;
                case MessageType.session_streams_details:
                    // The stream container must exist before stream items can be added in
                    // DeserializeJson.
                    if (this.sessionconnection == null)
                    {
                        this.sessionconnection = new SessionConnection();
                    }
                    if (message.TryGetValue("value", out valueToken) && valueToken.Count() > 0)
                    {
                        foreach (var value in (JContainer)valueToken)
                        {
                            DeserializeJson(value.ToString(), m);
                        }
                    }
                    break;
                // Audio and video port batches share one container, created by whichever batch
                // arrives first.
                case MessageType.session_audio_port_details:
                    if (this.sessionstream == null)
                    {
                        this.sessionstream = new SessionStream();
                    }
                    if (message.TryGetValue("value", out valueToken) && valueToken.Count() > 0)
                    {
                        foreach (var value in (JContainer)valueToken)
                        {
                            DeserializeJson(value.ToString(), m);
                        }
                    }
                    break;
                case MessageType.session_video_port_details:
                    if (this.sessionstream == null)
                    {
                        this.sessionstream = new SessionStream();
                    }
                    if (message.TryGetValue("value", out valueToken) && valueToken.Count() > 0)
                    {
                        foreach (var value in (JContainer)valueToken)
                        {
                            DeserializeJson(value.ToString(), m);
                        }
                        // Init is raised once, after every port in a non-empty batch is stored, so
                        // subscribers can rebuild their layout in one pass.
                        OnStreamChanged(this, new StreamChangedEventArgs(null, StreamChangedStatus.Init));
                    }
                    break;
                case MessageType.connection_changed:
                    if (this.sessionInfo == null)
                    {
                        this.sessionInfo = new SessionInfo();
                    }
                    if (message.TryGetValue("value", out valueToken))
                    {
                        // An empty value means the connection left; its Id is the last
                        // '/'-separated segment of the message URI.
                        if (!valueToken.HasValues)
                        {
                            int connId = 0;
                            if (Int32.TryParse(message.Value<string>("uri").Split('/').Last(), out connId))
                            {
                                ISessionConnection conn = sessionInfo.Find(connId);
                                // An Id that was never stored ends processing with no event.
                                if (conn == null) return;
                                if (conn.Type == ConnectionOriginType.hdmi_player)
                                {
                                    OnHdmiWindowUpdate(this, false);
                                }
                                // The type is read before removal, so an HDMI connection can still
                                // signal its window closing.
                                sessionInfo.Remove(connId);
                                OnConnectionUpdate(this, new ConnectionUpdateEventArgs
                                {
                                    ConnectionID = conn.Id,
                                    ConnectionStatus = ParticipantConnectionStatus.Disconnected,
                                    ParticipantName = string.Empty
                                });
                            }
                        }
                        else
                        {
                            // A non-empty value is one connection object, not an array, and is
                            // handled as a single update.
                            DeserializeJson(valueToken.ToString(), m);
                        }
                    }
                    break;
                case MessageType.connection_approved_notification:
                    {
                        if (message.TryGetValue("value", out valueToken))
                        {
                            int cID;
                            // The connection Id is the fourth '/'-separated segment of the URI,
                            // which is the third path part when the URI starts with '/'. A shorter
                            // URI makes ElementAt throw, and that is not caught here.
                            string connectionIdText = message.SelectToken("uri").ToString().Split('/').ElementAt(3);
                            if (connectionIdText == null || !int.TryParse(connectionIdText, out cID)) break;
                            var connection = sessionInfo.GetItems().
                                OfType<SessionConnection>().Where(x => x.Id == cID).FirstOrDefault();
                            // The Approved event is raised even when the connection is not stored
                            // locally; its name then falls back to "unknown".
                            if (connection != null)
                            {
                                connection.IsApproved = true;
                            }
                            OnConnectionUpdate(this, new ConnectionUpdateEventArgs
                            {
                                ConnectionStatus = ParticipantConnectionStatus.Approved,
                                ConnectionID = cID,
                                ParticipantName = !string.IsNullOrEmpty(connection?.Profile.UserName) ? connection?.Profile.UserName : "unknown"
                            });
                        }
                    }
                    break;
                case MessageType.stream_changed:
                    if (message.TryGetValue("value", out valueToken))
                    {
                        // A stream removal raises Remove with a placeholder stream that carries
                        // only the Id, because the stored item is already gone by then.
                        if (!valueToken.HasValues)
                        {
                            int stream_id = 0;
                            if (Int32.TryParse(message.Value<string>("uri").Split('/').Last(), out stream_id))
                            {
                                sessionconnection.Remove(stream_id);
                                OnStreamChanged(this, new StreamChangedEventArgs(new SessionStream { Id = stream_id }, StreamChangedStatus.Remove));
                            }
                        }
                        else
                        {
                            DeserializeJson(valueToken.ToString(), m);
                        }
                    }
                    break;
                case MessageType.user_name_changed_notification:
                    {
                        // The connection Id is the fourth '/'-separated URI segment. An unknown
                        // connection ends processing with no event.
                        if (message.TryGetValue("value", out valueToken) && message.TryGetValue("uri", out JToken uri)
                            && int.TryParse(uri?.Value<string>()?.Split('/')[3], out int cId))
                        {
                            SessionConnection sessionConnection = sessionInfo?.GetItems()?.OfType<SessionConnection>()
                                    .Where(c => c.Id == cId).FirstOrDefault();
                            if (sessionConnection == null) break;
                            string name = valueToken.Value<string>();
                            sessionConnection.Profile.UserName = name;
                            IConnectionUpdateEventArgs connectionUpdateEventArgs = new ConnectionUpdateEventArgs
                            {
                                ConnectionStatus = ParticipantConnectionStatus.ParticipantNameChanged,
                                ConnectionID = cId,
                                ParticipantName = name
                            };
                            OnConnectionUpdate(this, connectionUpdateEventArgs);
                        }
                    }
                    break;

                case MessageType.hdmi_details:
                    if (message.TryGetValue("value", out valueToken))
                    {
                        // Each hdmi_details message replaces the cached object, so subscribers
                        // holding the old instance stop seeing later changes. Missing fields fall
                        // back to null name, false enable, and the enum default status.
                        this.HdmiInDetails = new HdmiInDetails();
                        String hdmiInName = valueToken.SelectToken("name")?.Value<String>();
                        Boolean? hdmiInEnable = valueToken.SelectToken("client_app_controls")?.Value<Boolean>();
                        HDMI_In_Status hdmiInStatus;
                        Enum.TryParse(valueToken.SelectToken("status")?.Value<string>(), out hdmiInStatus);
                        this.HdmiInDetails.Name = hdmiInName;
                        this.HdmiInDetails.Enable = hdmiInEnable.GetValueOrDefault();
                        this.HdmiInDetails.Status = hdmiInStatus;
                        this.OnHdmiInDetailsUpdated(this, this.HdmiInDetails);
                    }
                    break;
                case MessageType.hdmi_status_notification:
                    if (message.TryGetValue("value", out valueToken))
                    {
                        // A status string that fails to parse sets the enum default rather than
                        // skipping the update.
                        HDMI_In_Status status = default(HDMI_In_Status);
                        Enum.TryParse(valueToken.Value<string>(), out status);
                        if (CheckHdmiInDetails_Null())
                        {
                            return;
                        }
                        this.HdmiInDetails.Status = status;
                        this.OnHdmiInDetailsUpdated(this, this.HdmiInDetails);
                    }
                    break;
                case MessageType.share_hdmi_enable_notification:
                    if (message.TryGetValue("value", out valueToken))
                    {
                        Boolean en = valueToken.Value<Boolean>();
                        // The value is read before the null check, so a non-boolean value throws
                        // before the missing-details check runs.
                        if (CheckHdmiInDetails_Null())
                        {
                            return;
                        }
                        this.HdmiInDetails.Enable = en;
                        this.OnHdmiInDetailsUpdated(this, this.HdmiInDetails);
                    }
                    break;
                case MessageType.hdmi_name_notification:
                    if (message.TryGetValue("value", out valueToken))
                    {
                        String name = valueToken.Value<String>();
                        if (CheckHdmiInDetails_Null())
                        {
                            return;
                        }
                        this.HdmiInDetails.Name = name;
                        this.OnHdmiInDetailsUpdated(this, this.HdmiInDetails);
                    }
                    break;

                //================================================================
                // Line Logic, these cases dont do anythinghere
                //================================================================
                case MessageType.ConnectionApprovalModerator:
                case MessageType.ConnectionApprovalRequestForParticipant:
                case MessageType.ConnectionApprovalRequestForWebShare:
                case MessageType.ConnectionDenied:
                case MessageType.FullScreenMemberEntitlementsConfigurationChanged:
                case MessageType.MemberMuteAll:
                case MessageType.Screenshot:
                case MessageType.StreamConnectionAudioPreviewState:
                case MessageType.StreamConnectionPreview:
                case MessageType.StreamConnectionVideoPreviewState:
                case MessageType.StreamPreviewAllowList:
                case MessageType.StreamPreviewDenyList:
                    break;
                //================================================================

                case MessageType.WebsocketError:
                    // A websocket error clears all session state and unsubscribes, so no further
                    // messages are processed until Initialize is called again.
                    Dispose();
                    break;
                case MessageType.video_port_changed:
                    if (message.TryGetValue("value", out valueToken))
                    {
                        // An empty value removes the port whose Id is the last URI segment; a
                        // non-empty value replaces or adds it through DeserializeJson, with no
                        // events in either case.
                        if (!valueToken.HasValues)
                        {
                            int stream_id = 0;
                            if (Int32.TryParse(message.Value<string>("uri").Split('/').Last(), out stream_id))
                            {
                                sessionstream.Remove(stream_id);
                            }
                        }
                        else
                        {
                            DeserializeJson(valueToken.ToString(), m);
                        }
                    }
                    break;

                case MessageType.stream_player_status_changed:
                    {
                        if (!message.TryGetValue("value", out valueToken))
                        {
                            break;
                        }
                        // The connection Id is the third '/'-separated URI segment; if it does not
                        // parse, conId stays 0 and the event still carries 0.
                        Int32.TryParse(message.Value<string>("uri").Split('/').ElementAt(2), out int conId);
                        // The content name reported with the status is the last '/' segment of the
                        // payload's own uri field.
                        var contentURI = valueToken["uri"].Value<string>().Split('/').LastOrDefault();
                        PlayerStatus playerStatus = null;
                        try
                        {
                            playerStatus = JsonConvert.DeserializeObject<PlayerStatus>(valueToken.ToString());
                        }
                        catch (Exception ex) {
                            string errMsg = "WebSocket_MessageReceived() stream_player_status_changed, fileName:" + contentURI +
                        "\nException Message:" + ex.Message + "\nException callstack:\n" + ex.StackTrace + "\n";
                            CrossUtility.Current.DebugLogger.Error(errMsg);
                        }
                        // A payload that failed to deserialize has already been logged with its
                        // stack trace; no event is raised for it.
                        if (playerStatus == null)
                        {
                            break;
                        }
                        var trace = String.Format("WebSocket_MessageReceived() stream_player_status_changed, Status:{0} fileName:{1} status:{2}",
                            playerStatus.Status, contentURI, playerStatus.Text);
                        CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, trace);
                        this.StreamPlayerStatusChanged(this, new StreamPlayerStatusChangedEventArg(conId, playerStatus.Status, contentURI, playerStatus.Text));
                        break;
                    }

                case MessageType.stream_count:
                case MessageType.global_streams_count:
                    Int32 stream_update;
                    // The value is read as a string and parsed; a missing or non-numeric value
                    // raises no event.
                    if (Int32.TryParse(message.Value<string>("value"), out stream_update))
                    {
                        OnGlobalStreamUpdate(this, stream_update);
                    }
                    break;
                
                case MessageType.local_streams_count:
                    Int32 local_stream_update;
                    if (Int32.TryParse(message.Value<string>("value"), out local_stream_update))
                    {
                        OnLocalStreamUpdate(this, local_stream_update);
                    }
                    break;

                case MessageType.audio_port_changed:
                    if (message.TryGetValue("value", out valueToken))
                    {
                        // Audio port removals use the same last-segment Id rule as video ports and
                        // share their container.
                        if (!valueToken.HasValues)
                        {
                            int stream_id = 0;
                            if (Int32.TryParse(message.Value<string>("uri").Split('/').Last(), out stream_id))
                            {
                                sessionstream.Remove(stream_id);
                            }
                        }
                        else
                        {
                            DeserializeJson(valueToken.ToString(), m);
                        }
                    }
                    break;

                case MessageType.access_mode_changed_notification:
                    if (message.TryGetValue("value", out valueToken))
                    {
                        // Only "moderated" is written to the device model; any other value leaves
                        // the stored access mode as it was, though the event still reports it.
                        string modeChanged = message.GetValue("value").ToString();
                        if (modeChanged == "moderated")
                        {
                            Locator.Current.ConnectDeviceService.Device.Model.AccessMode = AccessMode.Moderated.ToString();
                        }

                        OnCurrentModeChanged(this, modeChanged);
                    }
                    break;
                case MessageType.connection_changed_to_moderator:
                    {
                        IDiscoveredDeviceViewModel device = Locator.Current.ConnectDeviceService.Device;
                        // Promotions are applied only while the device is in Moderated access
                        // mode; otherwise the message is dropped.
                        if (device.Model.AccessMode != AccessMode.Moderated.ToString())
                        {
                            return;
                        }
                        // Only a true value promotes; a false value is ignored rather than
                        // demoting anyone.
                        if (message.TryGetValue("value", out valueToken) && message.Value<bool>("value"))
                        {
                            int conectionId;
                            if (Int32.TryParse(message.Value<string>("uri").Split('/').ElementAt(3), out conectionId))
                            {
                                // local user
                                if (conectionId == device.ConnectionID)
                                {
                                    device.Credentials.Role = Role.Moderator;
                                }
                                var connection = sessionInfo.GetItems().OfType<SessionConnection>().Where(x => x.Id == conectionId).FirstOrDefault();
                                if (connection == null)
                                {
                                    break;
                                }
                                // The stored connection is marked so that
                                // GetConnectedModeratorList includes it; no event is raised for
                                // the change.
                                connection.IsModerator = true;
                            }
                        }
                    }
                    break;
                case MessageType.video_port_mute_notification:
                    {
                        // The port Id is the fifth '/'-separated URI segment and the boolean value
                        // is the new mute state. An unknown port Id is ignored.
                        if (message.TryGetValue("value", out valueToken) && message.TryGetValue("uri", out JToken uri)
                            && int.TryParse(uri?.Value<string>()?.Split('/').ElementAt(4), out int vId))
                        {
                            var videoPort = sessionstream.GetItems()
                                    .OfType<ISessionVideoPorts>().ToList().Where(v => v.Id == vId).FirstOrDefault();
                            if (videoPort != null)
                            {
                                videoPort.MuteFlag = valueToken.Value<bool>();
                                // The stream is found through the port's stream_id and may be
                                // null, in which case the Muted or UnMuted event carries a null
                                // stream.
                                var stream = sessionconnection.GetItems()
                                    .OfType<ISessionStream>()
                                    .FirstOrDefault(x => x.Id == videoPort.stream_id);
                                if (videoPort.MuteFlag)
                                {
                                    OnStreamChanged(this, new StreamChangedEventArgs(stream, StreamChangedStatus.Muted));
                                }
                                else if (!videoPort.MuteFlag)
                                {
                                    OnStreamChanged(this, new StreamChangedEventArgs(stream, StreamChangedStatus.UnMuted));

                                }

                            }
                        }
                    }
                    break;
                case MessageType.coordinate_Changed_Notification:
                    {
                        // The port Id is the fifth URI segment, and the sixth segment, "x" or "y",
                        // chooses which coordinate the integer value updates; any other sixth
                        // segment changes nothing.
                        if (message.TryGetValue("value", out valueToken) && message.TryGetValue("uri", out JToken uri)
                            && Int32.TryParse(uri?.Value<string>()?.Split('/').ElementAt(4), out int vId))
                        {
                            var videoPort = sessionstream.GetItems()
                                    .OfType<ISessionVideoPorts>().ToList().Where(p => p.Id == vId).FirstOrDefault();
                            if (videoPort != null)
                            {
                                if ((uri?.Value<string>()?.Split('/').ElementAt(5) == "x"))
                                {
                                    videoPort.xCordinates = valueToken.Value<int>();
                                    // Each axis change raises its own CoordinateChanged event, so
                                    // moving a port on both axes produces two events.
                                    var stream2 = sessionconnection.GetItems().OfType<ISessionStream>().Where(x => x.Id == videoPort.stream_id).FirstOrDefault();

                                    OnStreamChanged(this, new StreamChangedEventArgs(stream2, StreamChangedStatus.CoordinateChanged));

                                }
                                else if ((uri?.Value<string>()?.Split('/').ElementAt(5) == "y"))
                                {
                                    videoPort.yCordinates = valueToken.Value<int>();
                                    var stream2 = sessionconnection.GetItems().OfType<ISessionStream>().Where(x => x.Id == videoPort.stream_id).FirstOrDefault();

                                    OnStreamChanged(this, new StreamChangedEventArgs(stream2, StreamChangedStatus.CoordinateChanged));
                                }
                            }
                        }
                    }
                    break;


            }
        }

        #endregion clean service
        #endregion methods
    }
}
