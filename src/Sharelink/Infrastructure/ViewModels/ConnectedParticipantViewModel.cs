/*
 * Represents one row of the connected-participant list: a display name that raises change
 * notifications, and the connection ID used both as the list's unique key and to address the
 * device.
 */
namespace Sharelink.Infrastructure.ViewModels
{
    using System.Windows.Input;

    using Sharelink.Data.Abstractions.ViewModels;
    using Sharelink.Data.Abstractions.Websocket;
    using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
    using Lanterex;
    using Sharelink.Plugin.Abstractions;

    public class ConnectedParticipantViewModel : ViewModelBase, IConnectedParticipantViewModel
    {
        private string _participantName;      
        private ICommand _disconnectCommand;
    
        public string ParticipantName
        {
            get
            {
                return _participantName;
            }
            set
            {
                _participantName = value;
                RaisePropertyChanged(() => ParticipantName);
            }
        }

        public ICommand DisconnectCommand
        {
            get
            {
                // ParticipantConnectionID is read when the command runs, not when it is built. The
                // message only asks the device to delete the connection; the row goes away when a
                // Disconnected update reaches the list view model.
                return _disconnectCommand ?? (_disconnectCommand = new RelayCommand(() =>
                {
                    Locator.Current.ConnectDeviceService.Device.SendMessage(MessageCenter.Message.DeleteConnection(ParticipantConnectionID));                    
                }));
            }
        }

        /// <summary>
        /// Plain property with no notification; it is set when the row is created, before the row
        /// joins the list.
        /// </summary>
        public int ParticipantConnectionID { get; set; }
    }
}
