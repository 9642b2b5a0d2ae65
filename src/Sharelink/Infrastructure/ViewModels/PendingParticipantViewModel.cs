/*
 * Represents one waiting-participant row. It holds the display name, the moment the participant
 * started waiting plus a text form of that wait, and the connection ID used to approve or delete
 * the participant through the connected device.
 */
using Lanterex;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.ViewModels;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
using Message = Sharelink.Data.Abstractions.Websocket.MessageCenter.Message;
using Sharelink.Plugin.Abstractions;
using System;
using System.Windows.Input;

namespace Sharelink.Infrastructure.ViewModels
{
    public class PendingParticipantViewModel : ViewModelBase, IPendingParticipantViewModel
    {
        public string DeclineButtonImage => Icons.Row.Filter_AllTab;
        public string AcceptButtonImage => "icn_toolbar_sort.png";

        private string _participantName;
        public string ParticipantName
        {
            get { return _participantName; }
            // An empty or null name is stored as "Unknown", so a name that has been set is never
            // empty.
            set
            {
                _participantName = value;
                if (string.IsNullOrEmpty(_participantName))
                {
                    _participantName = "Unknown";
                }
                RaisePropertyChanged(() => ParticipantName);
            }
        }

        private DateTime _waitingTime;
        /// <summary>
        /// A point in time rather than a duration; the list view model derives HumanizedWaitingTime
        /// from it.
        /// </summary>
        public DateTime WaitingTime
        {
            get { return _waitingTime; }
            set { _waitingTime = value; RaisePropertyChanged(() => WaitingTime); }
        }

        private string _humanizedWaitingTime;
        public string HumanizedWaitingTime
        {
            get { return _humanizedWaitingTime; }
            set { _humanizedWaitingTime = value; RaisePropertyChanged(() => HumanizedWaitingTime); }
        }

        /// <summary>
        /// Plain auto-property with no change notification. It is the key the list matches update
        /// events against.
        /// </summary>
        public int ParticipantConnectionID { get; set; }

        #region Options Command
        private ICommand _acceptCommand;
        /// <summary>
        /// The command only sends the message; the row stays until the list handles a status update
        /// for this connection.
        /// </summary>
        public ICommand AcceptCommand => _acceptCommand ??
            (_acceptCommand = new RelayCommand(() =>
            {
                Locator.Current.ConnectDeviceService.Device.SendMessage(Message.ParticipantConnectionApproved(ParticipantConnectionID));
            }));

        private ICommand _declineCommand;
        public ICommand DeclineCommand => _declineCommand ??
            (_declineCommand = new RelayCommand(() =>
            {
                Locator.Current.ConnectDeviceService.Device.SendMessage(Message.DeleteConnection(ParticipantConnectionID));
            }));
        #endregion

    }
}
