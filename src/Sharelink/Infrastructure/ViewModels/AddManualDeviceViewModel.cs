/*
 * Connects to a device the user typed in by host name or address. The connect command builds a
 * fresh device view model from HostName and connects it with the entered credentials. The
 * inherited status check then decides whether to register the device, after which Message and
 * Response are filled and Connected is raised. IsBusy stays true for the whole run, so the
 * inherited Done command returns without canceling.
 */
namespace Sharelink.Infrastructure.ViewModels
{
    using Data.Abstractions;
    using Data.Abstractions.Enums;
    using Data.Abstractions.ViewModels;
    using Model;
    using Plugin.Utility;
    using System;
    using System.Windows.Input;

    public class AddManualDeviceViewModel : ConnectableDeviceViewModel
    {
        public AddManualDeviceViewModel(bool loadedFromManualAddDevice = true) : base(loadedFromManualAddDevice)
        {
        }

        #region Commands

        private ICommand connectCommand;
        public override ICommand ConnectCommand
        {
            get
            {
                // Built once and cached; each run assigns Device from CreateManulDevice before
                // connecting.
                return connectCommand ?? (connectCommand = new Lanterex.RelayCommand(async () =>
                {
                    IsBusy = true;
                    Device = CreateManulDevice();
                    // Unlike the base command, the first Connect argument is always the credential
                    // role's name lowercased, and the typed AccessCode is passed rather than the
                    // stored one.
                    var password = Device.Credentials.Role.ToString().ToLower();
                    var connResponse = Response;
                    // Handlers must be attached before Connect so that the password, access-code
                    // and error events can store Response.ConnectStatus, which the status check
                    // reads next.
                    SubscribeToEvents();
                    var success = await Device.Connect(password, Password, AccessCode, Role.None, 7500);
                    connResponse.Success = success;
                    // This can turn Response.Success to false, for example when the device already
                    // exists, so the message below is chosen only after it.
                    await CanVerifyManualAddDeviceStatus();
                    if (Response.Success)
                    {
                        Message = $"Connected to {Device.Model.IPAddress}, Firmware: {Device.Model.Firmware}";
                        Response.Error = string.Empty;
                    }
                    else
                    {
                        Message = Response.Error;
                        // Clearing HostName on failure empties the input for the next try.
                        HostName = string.Empty;
                    }
                    Response.Value = Device;
                    UnsubscribeFromEvents();
                    OnConnected(this, Response);
                    IsBusy = false;
                }));
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The new model gets a generated MAC address. Input that passes the IPv4 test becomes the
        /// IP with HostName "Unknown". Anything else, including an IPv6 literal, becomes the host
        /// name and switches ConnectProperty to Hostname.
        /// </summary>
        IDiscoveredDeviceViewModel CreateManulDevice()
        {
            var connectProperty = ConnectProperty.IPAddress;
            var model = new DiscoveredDevice { MacAddress = CrossUtility.Current.Network.CreateMacAddress() };

            if (CrossUtility.Current.Network.IP.LooksLikeAnIPv4Address(HostName))
            {
                model.IPAddress = HostName;
                model.HostName = "Unknown";
            }
            else
            {
                model.IPAddress = "Unknown";
                model.HostName = HostName;
                connectProperty = ConnectProperty.Hostname;
            }

            var device = CrossUtility.Current.CreateDiscoveredDeviceViewModel(model);
            // Marked not connectable and CreatedManuallyNotAdded | Ignored until AddManualDevice
            // registers it with discovery.
            device.CanConnect = false;
            device.Relationship = DiscoveryRelationshipFlags.CreatedManuallyNotAdded | DiscoveryRelationshipFlags.Ignored;
            device.ConnectProperty = connectProperty;
            return device;
        }
        #endregion
    }
}
