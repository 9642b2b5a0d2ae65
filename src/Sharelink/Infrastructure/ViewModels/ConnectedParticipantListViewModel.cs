/*
 * Keeps an observable list of connected-participant entries in step with the session's connection
 * events, and exposes the count and visibility flags the view binds to. The constructor subscribes
 * to ConnectionUpdated on Locator.Current.SessionParent and then seeds the list from
 * GetConnectedParticipantList. Later events are handled on the UI thread, where entries are added,
 * removed or renamed by connection ID. Every list change goes through AddConnectedParticipant or
 * RemoveConnectedParticipant, which keep IDs unique and reassign ConnectedParticipantsCount so the
 * derived flags raise change notifications. Dispose removes the handler, and DisconnectAllCommand
 * sends one message asking the device to drop all attendees.
 */
namespace Sharelink.Infrastructure.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    using Sharelink.Data.Abstractions.Enums;
    using Sharelink.Data.Abstractions.ViewModels;
    using static Sharelink.Data.Abstractions.Websocket.MessageCenter;   
    using Lanterex;
    using Sharelink.Data.Abstractions.Websocket;
    using Sharelink.Plugin.Abstractions;
    using Sharelink.Plugin.Utility;
    using System.Linq;
    using Sharelink.Infrastructure.Model;

    public class ConnectedParticipantListViewModel : ViewModelBase, IConnectedParticipantListViewModel
    {
        private ICommand _disconnectAllCommand;
        private ObservableCollection<IConnectedParticipantViewModel> _connectedParticipants;
        /// <summary>
        /// Cached copy only: the getter overwrites it from ConnectedParticipants.Count on each
        /// read, so it cannot drift from the collection.
        /// </summary>
        private int _connectedParticipantsCount;
        private bool _isVisibleList;
        private bool _isListEmpty;
        private bool _isDisconnectAllVisible;

        public string DisconnectAllButtonImage
        {
            get { return "icn_tab_end.png"; }
        }

        public ConnectedParticipantListViewModel()
        {
            Title = "Manage";
            // The collection is created before the subscription and the seeding, because both the
            // handler and InitConnectedParticipantsList read it.
            ConnectedParticipants = new ObservableCollection<IConnectedParticipantViewModel>();
            Locator.Current.SessionParent.ConnectionUpdated += SessionParent_ConnectionUpdated;

            InitConnectedParticipantsList();
        }

        /// <summary>
        /// Does nothing; set-up happens in the constructor and teardown in Dispose.
        /// </summary>
        public void Init()
        {

        }
        public void UnInit()
        {
            
        }

        private void InitConnectedParticipantsList()
        {
            // The ID check skips participants already listed, so calling this again on every
            // ConnectionDataInitiated event adds only new ones.
            foreach (ISessionConnection item in Locator.Current.SessionParent.GetConnectedParticipantList())
            {

                // The try sits inside the loop, so an entry that throws is logged and the loop
                // goes on with the next connection. For example, an item that is not a
                // SessionConnection leaves connection null and throws on the Profile access.
                try
                {
                    if (!ConnectedParticipants.Any(p => p.ParticipantConnectionID == item.Id))
                    {
                        SessionConnection connection = item as SessionConnection;
                        var newItem = new ConnectedParticipantViewModel
                        {
                            ParticipantName = string.IsNullOrEmpty(connection.Profile.UserName) ? "unknown" : connection.Profile.UserName,
                            ParticipantConnectionID = connection.Id
                        };
                        // AddConnectedParticipant checks the ID again, so a second add of the same
                        // connection changes nothing.
                        AddConnectedParticipant( newItem);
                    }
                }
                catch (Exception ex)
                {
                    CrossUtility.Current.DebugLogger.Trace(LogLevel.Error, ex.Message, "InitConnectedParticipantsList");
                }
                
            }
        }
        private void SessionParent_ConnectionUpdated(object sender, IConnectionUpdateEventArgs e)
        {
            // The participant is looked up on the UI thread, after the changes queued before this
            // update, so an entry added just before is found.
            CrossUtility.Current.ExecuteOnUIThread(() =>
            {
                // The result may be null when the ID is not listed; the Disconnected and rename
                // branches both cope with null.
                var participant = ConnectedParticipants.Where(p => p.ParticipantConnectionID == e.ConnectionID).FirstOrDefault();
                if (e.ConnectionStatus == ParticipantConnectionStatus.ConnectionDataInitiated)
                {
                    // Re-reads the session's whole list rather than the event arguments, and picks
                    // up every connection not yet shown.
                    InitConnectedParticipantsList();
                }

                if (e.ConnectionStatus == ParticipantConnectionStatus.Disconnected)
                {
                    // A null participant (unknown ID) is ignored by RemoveConnectedParticipant, so
                    // a Disconnected update for an unlisted connection does nothing.
                    this.RemoveConnectedParticipant(participant);
                }
                else if (e.ConnectionStatus == ParticipantConnectionStatus.Approved)
                {
                    // If not in list, add it
                    if (participant == null)
                    {
                        // On Approved, a connection is added only when its origin type is not
                        // Participant; its name comes from the event arguments.
                        if (Locator.Current.SessionParent.GetConnectionTypeByConnectionId(e.ConnectionID) != ConnectionOriginType.Participant)
                        {
                            AddConnectedParticipant(new ConnectedParticipantViewModel() { ParticipantName = e.ParticipantName, ParticipantConnectionID = e.ConnectionID });
                        }
                    }
                }
                else if (e.ConnectionStatus == ParticipantConnectionStatus.ParticipantNameChanged)
                {
                    if (participant != null)
                    {
                        // The ParticipantName setter raises PropertyChanged, so the row updates
                        // without the collection changing.
                        participant.ParticipantName = e.ParticipantName;
                    }
                }
            });
        }

        private void AddConnectedParticipant(IConnectedParticipantViewModel participant)
        {
            try
            {
                // Connection IDs stay unique. If ID 7 is listed, a second entry with ID 7 is
                // dropped and the count stays the same. Exceptions are swallowed without logging.
                if (participant != null && !ConnectedParticipants.Where(x => x.ParticipantConnectionID == participant.ParticipantConnectionID).Any())
                {
                    ConnectedParticipants.Add(participant);
                    // Setting the property, not the field, is what raises notifications for the
                    // count and the three flags; the collection's own CollectionChanged does not
                    // raise them.
                    ConnectedParticipantsCount = ConnectedParticipants.Count;
                }
            }
            catch (Exception)
            {
            }
        }

        private void RemoveConnectedParticipant(IConnectedParticipantViewModel participant)
        {
            try
            {
                if (participant != null && ConnectedParticipants.Where(x => x.ParticipantConnectionID == participant.ParticipantConnectionID).Any())
                {
                    // Remove matches by the collection's equality on the instance. The handler
                    // passes the instance it found by ID, so that listed entry is the one removed.
                    ConnectedParticipants.Remove(participant);
                    ConnectedParticipantsCount = ConnectedParticipants.Count;
                }
            }
            catch (Exception) { }
           
        }
      
        public void Dispose()
        {
            // Guards against SessionParent being gone at teardown, unlike the constructor, which
            // subscribes without a check.
            if(Locator.Current.SessionParent != null)
            {
                Locator.Current.SessionParent.ConnectionUpdated -= SessionParent_ConnectionUpdated;
            }
        }
        public ICommand DisconnectAllCommand
        {
            get
            {
                // Built on first read and cached, so bindings always get the same command
                // instance.
                return _disconnectAllCommand ?? (_disconnectAllCommand = new RelayCommand(() =>
                {
                    // Sends nothing when the list is empty; entries leave only when later
                    // Disconnected updates arrive.
                    if (ConnectedParticipants.Count > 0)
                    {                       
                        Locator.Current.ConnectDeviceService.Device.SendMessage(MessageCenter.Message.DisconnectAllAttendees());
                    }
                }));
            }
        }
        public ObservableCollection<IConnectedParticipantViewModel> ConnectedParticipants
        {
            get
            {
                return _connectedParticipants;
            }
            private set
            {
                // Only the constructor assigns this, and it raises every dependent property
                // because a new collection changes them all.
                _connectedParticipants = value;
                RaisePropertyChanged(() => ConnectedParticipants);
                RaisePropertyChanged(() => ConnectedParticipantsCount);
                RaisePropertyChanged(() => IsDisconnectAllVisible);
                RaisePropertyChanged(() => IsVisibleList);
                RaisePropertyChanged(() => IsListEmpty);
            }
        }

        public int ConnectedParticipantsCount
        {
            get
            {
                _connectedParticipantsCount = ConnectedParticipants.Count;
                return _connectedParticipantsCount;
            }
            private set
            {
                _connectedParticipantsCount = value;
                RaisePropertyChanged(() => ConnectedParticipantsCount);
                RaisePropertyChanged(() => IsVisibleList);
                RaisePropertyChanged(() => IsListEmpty);
                RaisePropertyChanged(() => IsDisconnectAllVisible);
            }
        }

        public bool IsVisibleList
        {
            get
            {
                // Worked values: with a count of 0, IsListEmpty is true and the other two flags
                // are false. With 1, IsVisibleList is true and IsDisconnectAllVisible is false.
                // With 2 or more, IsDisconnectAllVisible is also true.
                _isVisibleList = ConnectedParticipantsCount > 0;
                return _isVisibleList;
            }
            private set
            {
                _isVisibleList = value;
                RaisePropertyChanged(() => IsVisibleList);
            }
        }

        public bool IsListEmpty
        {
            get
            {
                _isListEmpty = ConnectedParticipantsCount == 0;
                return _isListEmpty;
            }
            private set
            {
                _isListEmpty = value;
                RaisePropertyChanged(() => IsListEmpty);
            }
        }

        public bool IsDisconnectAllVisible
        {
            get
            {
                _isDisconnectAllVisible = ConnectedParticipantsCount > 1;
                return _isDisconnectAllVisible;
            }
            private set
            {
                _isDisconnectAllVisible = value;
                RaisePropertyChanged(() => IsDisconnectAllVisible);
            }
        }
    }
}
