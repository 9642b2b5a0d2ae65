/*
 * Drives the disconnect tab of a device's media options page. It offers two options: leave the
 * session, or end the presentation and disconnect everyone. It performs the disconnect through the
 * parent page. Disconnect and StopSharing run the same sequence: mark the tab busy, call into
 * Parent, then clear any credentials the device is not set to remember. ConnectedAsIcon maps the
 * device's discovery method icon to a blue variant for display.
 */
using Lanterex;
using Lanterex.Platform.Messaging;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
using Message = Sharelink.Data.Abstractions.Websocket.MessageCenter.Message;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Sharelink.Infrastructure.ViewModels
{
    public class DeviceInfoTabViewModel : MediaOptionTabViewModel, IDeviceInfoTabViewModel
    {
        private bool disposed = false;

        private ICommand _disconnectCommand;
        /// <summary>
        /// Created on first access and reused. The notification is sent only after Disconnect
        /// returns, including its closing wait, so listeners get it after IsBusy has gone back to
        /// false.
        /// </summary>
        public ICommand DisconnectCommand => _disconnectCommand ?? (_disconnectCommand = new RelayCommand(async () =>
        {
            await Disconnect(ShareContentType.My);
            CrossMessaging.Current.Send(new NotificationMessage("DeviceDisconnected"));
        }));

        public async Task Disconnect(ShareContentType c)
        {
            IsBusy = true;

            // A value other than My or All disconnects nothing, but the credential clearing and
            // the wait below still run.
            if (c == ShareContentType.My)
                await Parent.Disconnect();
            else if (c == ShareContentType.All)
            {
                // Ordered so local sharing stops and the attendees message goes out before this
                // device's own connection is closed.
                await Parent.StopSharing(ShareContentType.My); // stop local share

                await Parent.SendMessage(Message.DisconnectAllAttendees());

                await Parent.Disconnect(); // disconnect device
            }

            // Comparing the nullable result with false skips each block when DiscoveredDevice is
            // null, so a missing device is not dereferenced.
            if (this.DiscoveredDevice?.Credentials.RememberRole == false)
            {
                DiscoveredDevice.Credentials.Role = Role.None;
            }

            if (DiscoveredDevice?.Credentials.RememberPassword == false)
            {
                DiscoveredDevice.Credentials.Password = "";
            }

            if (DiscoveredDevice?.Credentials.RememberAccesscode == false)
            {
                DiscoveredDevice.Credentials.AccessCode = "";
            }

            // IsBusy stays true through a fixed 1500 ms wait after the calls finish.
            await Task.Delay(1500);

            IsBusy = false;
        }

        public DeviceInfoTabViewModel(IDiscoveredDeviceViewModel d, IMediaOptionPageViewModel p)
            : base(d, p)
        {
            Title = TabText.DISCONNECT;
            SubTitle = "You are connected to:";
        }


        /// <summary>
        /// Incoming messages are ignored by this tab.
        /// </summary>
        public override void OnMessageReceived(IMessageEventArgs e)
        {
        }

        public override string ImageSource => "icn_tab_end.png";

        protected override List<IShareableViewModel> GetOptions()
        {
            var d = DiscoveredDevice;

            var options = new List<IShareableViewModel>(4)
            {
                new DisconnectMyDeviceFromSessionViewModel(d, this),
            };

            options.Add(new EndPresentationAndDisconnectEveryoneViewModel(d, this));

            return options;
        }

        public string ConnectedAsIcon
        {
            get
            {
                if (DiscoveredDevice == null)
                {
                    return Icons.Row.DiscoveryMethodAuto_Blue;
                }

                // The comparison ignores case. Any icon that is neither the auto nor the manual
                // one falls back to the auto blue icon, as does a null device above.
                if (string.Compare(DiscoveredDevice.DiscoveryMethodIcon, Icons.Row.DiscoveryMethodAuto, true) == 0)
                {
                    return Icons.Row.DiscoveryMethodAuto_Blue;
                }
                else if (string.Compare(DiscoveredDevice.DiscoveryMethodIcon, Icons.Row.DiscoveryMethodManual, true) == 0)
                {
                    return Icons.Row.DiscoveryMethodManual_Blue;
                }
                else
                {
                    return Icons.Row.DiscoveryMethodAuto_Blue;
                }
            }
        }

        public override MediaTabOptionType MediaTabOptionId => MediaTabOptionType.Device;

        /// <summary>
        /// Stopping sharing from this tab disconnects, rather than only stopping the share.
        /// </summary>
        public override async Task StopSharing(ShareContentType c)
        {
            await Disconnect(c);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed) return;
            disposed = true;
            base.Dispose(disposed);
        }
    }
}
