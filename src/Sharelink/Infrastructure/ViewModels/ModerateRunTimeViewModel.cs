/*
 * Presents the moderated-session state of the connected device: whether moderation is on, the
 * viewer's role in it, footer texts, and the names of connected moderators. The constructor
 * subscribes to the session data parent's mode-change and connection events, and Dispose
 * unsubscribes them; each event rebuilds the moderator list. The device and data parent are read
 * through Locator.Current on every access rather than stored. The moderation flag is set only from
 * the device's access mode at construction and from mode-change events; the enable command just
 * sends a request to the device.
 */
using Lanterex;
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Newtonsoft.Json;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Services;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
using Message = Sharelink.Data.Abstractions.Websocket.MessageCenter.Message;
using Sharelink.Infrastructure.Model;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Sharelink.Infrastructure.ViewModels
{
    public class ModerateRunTimeViewModel : ViewModelBase, IModerateRunTimeViewModel, IDisposable
    {
        private bool _isModeratedSession;
        private string _moderatedSessionState;
        private ObservableCollection<string> _currentModerators;
        private double _currentModeratorsHeight;
        private ICommand _enableModeratedSessionCommand;

        public ModerateRunTimeViewModel()
        {
            Title = "MODERATE";
            DataParent.CurrentModeChanged += SessionParent_CurrentModeChanged;
            DataParent.ConnectionUpdated += DataParent_ConnectionUpdated;
            // With no connected device, IsModeratedSession stays false, so the UpdateModeratorList
            // call below does nothing.
            if (Device != null)
            {
                IsModeratedSession = Device.Model.AccessModeEnum == Data.Abstractions.Enums.AccessMode.Moderated;
            }
            UpdateModeratorList();
        }

        private void DataParent_ConnectionUpdated(object sender, IConnectionUpdateEventArgs e)
        {
            UpdateModeratorList();
        }

        private void SessionParent_CurrentModeChanged(object sender, string currentMode)
        {
            // Only the exact string "moderated" turns moderation on; any other mode turns it off.
            IsModeratedSession = currentMode == "moderated";
            UpdateModeratorList();
        }

        private void UpdateModeratorList()
        {
            if (IsModeratedSession)
            {
                // The list is fetched on the calling thread, while the bound collection is rebuilt
                // on the main thread.
                var moderatorList = DataParent.GetConnectedModeratorList();
                CrossDevice.Current.BeginInvokeOnMainThread(() =>
             {
                 try
                 {
                     CurrentModerators.Clear();
                     foreach (var item in moderatorList)
                     {
                         var sessionConnection = item as SessionConnection;
                         // Entries that are not a SessionConnection or have no user name are shown
                         // as "UnKnown".
                         CurrentModerators.Add(string.IsNullOrEmpty(sessionConnection?.Profile?.UserName) ? "UnKnown" : sessionConnection.Profile.UserName);
                     }

                     // On UWP one unit is added per row plus one; for 3 moderators the height is
                     // 50 * 3 + 4 = 154, elsewhere 150.
                     double extraSpace = CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.UWP ? ((double)CurrentModerators.Count + 1) : 0;
                     // Calculate list height
                     CurrentModeratorsHeight = CurrentModeratorsRowHeight * (double)CurrentModerators.Count + extraSpace;

                 }
                 catch (Exception ex)
                 {

                 }
             });
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Unsubscribes from whichever session parent Locator.Current returns at the time of
            // disposal.
            if (DataParent != null)
            {
                DataParent.CurrentModeChanged -= SessionParent_CurrentModeChanged;
                DataParent.ConnectionUpdated -= DataParent_ConnectionUpdated;
            }
        }

        #region Bindable Properties

        private IDiscoveredDeviceViewModel Device => Locator.Current.ConnectDeviceService.Device;
        private IDataParent DataParent => Locator.Current.SessionParent;

        public bool IsModeratedSession
        {
            get => _isModeratedSession;
            private set
            {
                _isModeratedSession = value;

                // Setting the state text also raises TextColor; the raises below refresh every
                // property computed from the flag.
                if (value)
                {
                    ModeratedSessionState = "ON";
                }
                else
                {
                    ModeratedSessionState = "OFF";
                }

                RaisePropertyChanged(() => IsModeratedSession);
                RaisePropertyChanged(() => IsModeratorInAModeratedSession);
                RaisePropertyChanged(() => IsParticipantInAModeratedSession);
                RaisePropertyChanged(() => InstructionsFooterTitle);
                RaisePropertyChanged(() => InstructionsFooterDescription);
            }
        }

        /// <summary>
        /// When moderation is on these read Device without a null check; when it is off, the
        /// &amp;&amp; skips Device entirely.
        /// </summary>
        public bool IsModeratorInAModeratedSession => _isModeratedSession && Device.Credentials.Role == Role.Moderator;
        public bool IsParticipantInAModeratedSession => _isModeratedSession && Device.Credentials.Role == Role.Participant;
        public string InstructionsFooterTitle => IsParticipantInAModeratedSession ? "Participants" : "Moderators";
        /// <summary>
        /// Moderators get the first text and participants the second; everyone else, including the
        /// case where moderation is off, gets the general text.
        /// </summary>
        public string InstructionsFooterDescription =>
            IsModeratorInAModeratedSession ? "You can moderate this session. To turn off the moderate session, the moderator must disconnect from the device. Disconnecting from the device will end the session and disconnect all participants." :
            IsParticipantInAModeratedSession ? "You are a participant in this moderate session. A moderator can accept or decline your connection to the session." :
            "A moderator can accept and decline participants, stop shared content, and remove active participants from a session.";

        public string TextColor => _isModeratedSession ? "Green" : "Red";

        public string ModeratedSessionState
        {
            get => _moderatedSessionState;
            private set
            {
                _moderatedSessionState = value;
                RaisePropertyChanged(() => ModeratedSessionState);
                RaisePropertyChanged(() => TextColor);
            }
        }

        public ObservableCollection<string> CurrentModerators => _currentModerators ?? (_currentModerators = new ObservableCollection<string>());

        public double CurrentModeratorsHeight
        {
            get => _currentModeratorsHeight;
            private set => SetProperty(ref _currentModeratorsHeight, value);
        }

        /// <summary>
        /// Fixed per-row height used to size the moderator list.
        /// </summary>
        public int CurrentModeratorsRowHeight => 50;

        /// <summary>
        /// Built once on first read. It asks the device to switch the current connection to
        /// moderator mode, then raises change notifications; the values themselves are not changed
        /// here and only move when a mode-change event arrives.
        /// </summary>
        public ICommand EnableModeratedSessionCommand => _enableModeratedSessionCommand ?? (_enableModeratedSessionCommand = new RelayCommand(() =>
        {
            Device.SendMessage(Message.SetCurrentModeToModerator(Device.ConnectionID));

            RaisePropertyChanged(() => IsModeratedSession);
            RaisePropertyChanged(() => IsModeratorInAModeratedSession);
            RaisePropertyChanged(() => IsParticipantInAModeratedSession);
            RaisePropertyChanged(() => ModeratedSessionState);
            RaisePropertyChanged(() => TextColor);
        }, false));

        #endregion
    }
}
