using System;
using System.Collections.Generic;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;

namespace Sharelink.Infrastructure.Model
{
    /// <summary>
    /// Live model of the room session, filled from the web socket by Initialize and released
    /// through Dispose.
    /// </summary>
    public interface IDataParent: IDisposable
    {
        /// <summary>
        /// Changes to this or IsWebShareDisabled are reported through
        /// WebShareConfigChangedEventHandler.
        /// </summary>
        WebShareAuthMode WebShareAuthMode { get; set; }

        bool IsWebShareDisabled { get; set; }
        event EventHandler WebShareConfigChangedEventHandler;

        /// <summary>
        /// Is invoked when SYSTEM hdmi window property has been updated. Full Screen or Minimal
        /// </summary>
        event EventHandler<bool> HdmiWindowUpdated;

        /// <summary>
        /// Is triggered when fullscreen state has been toggled
        /// </summary>
        event EventHandler<bool> FullScreenUpdated;

        /// <summary>
        /// Value for Pin state changed on Hdmi input is recieved through process message 
        /// </summary>
        event EventHandler<IHdmiInDetails> HdmiInDetailsUpdated;

        /// <summary>
        /// Raised when a participant or moderator connection is added, changed or removed.
        /// </summary>
        event EventHandler<IConnectionUpdateEventArgs> ConnectionUpdated;

        event PlayerStatusChangedEventHandler OnStreamPlayerStatusChanged;

        /// <summary>
        /// The int argument is the new global stream count.
        /// </summary>
        event EventHandler<int> GlobalStreamCountUpdated;

        /// <summary>
        /// The int argument is the new local stream count.
        /// </summary>
        event EventHandler<int> LocalStreamCountUpdated;

        /// <summary>
        /// Is invoked when Stream Owner has been changed to another participant
        /// </summary>
        event EventHandler<IStreamChangedEventArgs> StreamChanged;

        /// <summary>
        /// Gets the current mode client is in ( polling or async )
        /// </summary>
        event EventHandler<string> CurrentModeChanged;

        /// <summary>
        /// Attempts to find the Uri using stream id
        /// </summary>
        string GetSelectedStreamURI(int quadranttapped, int connectionId,
            Role role = Role.Moderator);

        /// <summary>
        /// Gets the list of participants who are pending for approval
        /// </summary>
        IEnumerable<ISessionConnection> GetPendingParticipantList();

        /// <summary>
        /// Gets the list of participants who are approved and are present in a moderator session
        /// </summary>
        IEnumerable<ISessionConnection> GetConnectedParticipantList();

        /// <summary>
        /// Gets the list of moderator in active session
        /// </summary>
        IEnumerable<ISessionConnection> GetConnectedModeratorList();

        /// <summary>
        /// Gets the list of content that is being streamed in this Active Session
        /// </summary>
        List<Tuple<string, QuadrantPosition, ISessionStream>> GetContents();

        /// <summary>
        /// Returns the stream object and a string /Vbgi,Vmgm full screen or minimal
        /// </summary>
        KeyValuePair<string, ISessionStream> GetStreamById(int streamId);


        /// <summary>
        /// Gets the username based on connection Id
        /// </summary>
        string GetUsernameByConnectionId(int connectionId);

        /// <summary>
        /// Determine whether particpant/moderator/local hdmi
        /// </summary>
        ConnectionOriginType GetConnectionTypeByConnectionId(int connectionId);

        /// <summary>
        /// Interal Model Structure Value population
        /// </summary>
        void Initialize(IWebSocketWrapper webSocket);
    }
}
