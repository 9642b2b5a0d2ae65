/*
 * Drives a connect attempt to a discovered device and reports the result. ConnectCommand attaches
 * handlers for the device's PasswordRequired, AccessCodeRequired and Error events and awaits
 * Device.Connect. It then runs CanVerifyManualAddDeviceStatus, which reads the ConnectStatus those
 * handlers stored in Response. That check decides whether to disconnect, count an attempt, report
 * the device as existing or register it with discovery. The handlers are then detached and
 * Connected is raised with Response, the single response object created in the constructor, so its
 * attempt count carries across retries. DoneCommand raises Canceled unless IsBusy is set.
 */
namespace Sharelink.Infrastructure.ViewModels
{
    using Data.Abstractions;
    using Data.Abstractions.Enums;
    using Data.Abstractions.Extensions;
    using Data.Abstractions.ViewModels;
    using Data.Abstractions.Websocket;
    using Lanterex;
    using Model.Validation;
    using Plugin.Abstractions;
    using Plugin.Utility;
    using System;
    using System.Globalization;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using System.Windows.Input;

    public class ConnectableDeviceViewModel : ViewModelBase, IConnectableDeviceViewModel
    {
        public const int MAXIMUM_ATTEMPTS = 3;
        ConnectStatus connectstatus;
        public ConnectableDeviceViewModel(
            bool loadedFromManualAddDevice = false
            )
        {
            VmLoadedFromManualAddDevice = loadedFromManualAddDevice;
            // Created once and kept for the view model's life; the response's Parent points back
            // here.
            Response = new ConnectableDeviceResponseViewModel(this);
            // Used by Validate to check HostName.
            validationRule = new IPv4OrIPv6OrHostnameRule();
        }

        public ConnectableDeviceViewModel(IDiscoveredDeviceViewModel d, bool loadedFromManualAddDevice = false) : this(loadedFromManualAddDevice)
        {
            if (d == null)
            {
                throw new ArgumentNullException("IDiscoveredDeviceViewModel is null");
            }
            Title = $"Connect '{d.Model.HostName}'?";
            Device = d;
        }

        #region Commands

        ICommand doneCommand;
        public virtual ICommand DoneCommand
        {
            get
            {
                // While IsBusy is set, for example during the manual-add connect, the command does
                // nothing and Canceled is not raised.
                return doneCommand ?? (doneCommand = new Lanterex.RelayCommand(async () =>
                {
                    if (IsBusy)
                    {
                        return;
                    }
                    Canceled?.Invoke(this, EventArgs.Empty);
                    await Task.Delay(1);
                }));
            }
        }

        ICommand connectCommand;

        public virtual ICommand ConnectCommand
        {
            get
            {
                return connectCommand ?? (connectCommand = new Lanterex.RelayCommand(async () =>
                {
                    // A role is sent only when a password was typed, and the stored access code
                    // only when the credentials say to remember it.
                    var role = !string.IsNullOrEmpty(Password) ? Device.Credentials.Role.ToString().ToLower() : string.Empty;
                    SubscribeToEvents();
                    var connResponse = Response;
                    var success = await Device.Connect(role, Password, Device.Credentials.RememberAccesscode ? Device.Credentials.AccessCode : string.Empty, Role.None, 7500);
                    connResponse.Success = success;
                    // Reads the ConnectStatus stored by the handlers during Connect; its bool
                    // result is not used here.
                    await CanVerifyManualAddDeviceStatus();
                    Response.Value = Device;
                    UnsubscribeFromEvents();
                    // On failure the attempted Password and HostName are copied into Response
                    // before the inputs are cleared, so Connected subscribers still see what was
                    // tried.
                    if (!Response.Success)
                    {
                        Response.Password = Password;
                        Response.HostName = HostName;
                        HostName = string.Empty;
                        Password = string.Empty;
                    }
                    OnConnected(this, Response);
                }));
            }
        }


        #endregion

        public bool Validate()
        {
            return validationRule.Validate(HostName, CultureInfo.CurrentCulture);
        }

        #region Protected methods

        /// <summary>
        /// Each handler also detaches itself when it fires, so the later removal in
        /// UnsubscribeFromEvents may find nothing to remove, which C# events treat as a no-op.
        /// </summary>
        protected virtual void SubscribeToEvents()
        {
            if (Device != null)
            {
                Device.PasswordRequired += Device_PasswordRequired;
                Device.AccessCodeRequired += Device_AccessCodeRequired;
                Device.Error += Device_Error;
            }
        }

        protected virtual void UnsubscribeFromEvents()
        {
            if (Device != null)
            {
                Device.PasswordRequired -= Device_PasswordRequired;
                Device.AccessCodeRequired -= Device_AccessCodeRequired;
                Device.Error -= Device_Error;
            }
        }

        /// <summary>
        /// Decides from Response.Success and Response.ConnectStatus what an attempt means,
        /// resetting DeviceAlreadyExists first. Outside manual add it only counts an attempt. A
        /// success becomes a failure if discovery already holds the device; otherwise the device is
        /// registered. On failure the device is disconnected. Credential statuses count an attempt
        /// unless the device exists, and register it once the count reaches MAXIMUM_ATTEMPTS.
        /// Lookup and parameter statuses reset the count and register the device unless it exists.
        /// IncompatibleHardware only sets the error, and any other status registers the device. The
        /// result is true only when AddManualDevice ran.
        /// </summary>
        protected async Task<bool> CanVerifyManualAddDeviceStatus()
        {
            Response.DeviceAlreadyExists = false;
            if (!VmLoadedFromManualAddDevice)
            {
                ++Response.Attempts;
                return await Task.FromResult(false);
            }

            if (Response.Success)
            {
                if (DeviceAlreadyExistsByMac)
                {
                    // The connection just made is dropped before the success is turned into a
                    // failure.
                    await Device.Disconnect(false);
                    Response.DeviceAlreadyExists = true;
                    Response.Success = false;
                    Response.Error = $"Device '{ExistingDeviceAddress}' already exists";
                    return await Task.FromResult(false);
                }
                return await AddManualDevice();
            }
            else
            {
                await Device.Disconnect(false);

                if (Response.ConnectStatus == ConnectStatus.PasswordRequired ||
                    Response.ConnectStatus == ConnectStatus.InvalidPassword ||
                    Response.ConnectStatus == ConnectStatus.DeviceClosingConnection ||
                    Response.ConnectStatus == ConnectStatus.Unauthorized)
                {
                    var exists = DeviceAlreadyExistsByMac;
                    if (!exists)
                    {
                        ++Response.Attempts;
                    }
                    Response.DeviceAlreadyExists = exists;
                    Response.Error = exists ? $"Device '{Device?.Model?.IPAddress}' already exists" : "Invalid Password. Try Again.";
                    // Example: a third wrong password for an unknown device raises Attempts from 2
                    // to 3, so the device is registered even though Success stays false.
                    if (Response.Attempts >= MAXIMUM_ATTEMPTS && !exists)
                    {
                        return await AddManualDevice();
                    }
                    return await Task.FromResult(false);
                }
                else if (Response.ConnectStatus == ConnectStatus.Timeout ||
                    Response.ConnectStatus == ConnectStatus.DNSLookupFailure ||
                    Response.ConnectStatus == ConnectStatus.InvalidParameter ||
                    Response.ConnectStatus == ConnectStatus.BadRequest)
                {
                    // Lookup and parameter problems restart the counter; HostDisplayName makes the
                    // error read "Invalid Hostname" or "Invalid IP Address".
                    Response.Attempts = 0;
                    Response.Error = $"Invalid {HostDisplayName}";
                    if (!DeviceAlreadyExistsByMac)
                    {
                        return await AddManualDevice();
                    }
                    return await Task.FromResult(false);
                }
                else if (Response.ConnectStatus == ConnectStatus.IncompatibleHardware)
                {
                    Response.Error = Data.Abstractions.Message.IncompatibleHardware;
                    Message = Data.Abstractions.Message.IncompatibleHardware;
                    return await Task.FromResult(false);
                }
            }
            // Reached on success with no duplicate excluded above, or on a failure whose status
            // matches none of the groups, so the device is still registered.
            return  await AddManualDevice();
        }

        /// <summary>
        /// Adds the CreatedManuallyNotAdded flag to Device.Relationship and registers the device
        /// with discovery under the "ManuallyAdded" key, both inside ExecuteOnCallingThread, then
        /// yields true.
        /// </summary>
        async Task<bool> AddManualDevice()
        {
            CrossUtility.Current.ExecuteOnCallingThread(() =>
            {
                Device.Relationship = Device.Relationship.Add(DiscoveryRelationshipFlags.CreatedManuallyNotAdded);
                Discovery.Add("ManuallyAdded", Device);
            });
            return await Task.FromResult(true); ;
        }

        /// <summary>
        /// Picks the address shown in the already-exists error. If the typed HostName, or the
        /// device's IP when none was typed, looks like an IPv4 or IPv6 address, the device's
        /// IPAddress is shown; otherwise its HostName is shown.
        /// </summary>
        protected string ExistingDeviceAddress
        {
            get
            {
                if (string.IsNullOrEmpty(HostName))
                {
                    return CrossUtility.Current.Network.IP.LooksLikeAnIPv4orIPv6Address(Device?.Model?.IPAddress) ? Device?.Model?.IPAddress : Device?.Model?.HostName;
                }

                return CrossUtility.Current.Network.IP.LooksLikeAnIPv4orIPv6Address(HostName) ? Device?.Model?.IPAddress : Device?.Model?.HostName;
            }
        }

        public string HostDisplayName
        {
            get
            {
                // An empty HostName falls back to the device IP. The label is "IP Address" if that
                // value looks like an IPv4 or IPv6 address, and "Hostname" otherwise.
                var name = HostName == string.Empty ? Device?.Model?.IPAddress : HostName;
                return !CrossUtility.Current.Network.IP.LooksLikeAnIPv4orIPv6Address(name) ? "Hostname" : "IP Address";
            }
        }

        public bool DeviceAlreadyExistsByIPOrHostnameOrMac => Discovery.Exists(Device?.Model?.IPAddress, Device?.Model?.HostName, Device?.Model?.MacAddress);

        /// <summary>
        /// Asks discovery about the whole Device object, unlike the property above, which passes
        /// its IP, host name and MAC separately.
        /// </summary>
        public bool DeviceAlreadyExistsByMac => Discovery.Exists(Device);

        /// <summary>
        /// Resolved from the global locator on each access.
        /// </summary>
        protected IDiscoveryViewModel Discovery => Locator.Current.Discovery;

        protected bool VmLoadedFromManualAddDevice { get; private set; }

        /// <summary>
        /// Raises Connected with this view model as sender, whatever sender is passed in.
        /// </summary>
        protected virtual void OnConnected(object sender, IConnectableDeviceResponseViewModel e)
        {
            _connectedEvent?.Invoke(this, e);
        }

        #endregion

        #region Device Event Handlers

        /// <summary>
        /// Records the status on the view model and in Response for the status check, then detaches
        /// itself so it runs at most once per subscription. Every status yields the same message.
        /// At MAXIMUM_ATTEMPTS or more the limit message replaces it, and the final text is copied
        /// into Response.Error.
        /// </summary>
        void Device_AccessCodeRequired(object sender, ICredentialEventArg e)
        {
            ConnectStatus = e.ConnectStatus;
            Response.ConnectStatus = e.ConnectStatus;
            Device.AccessCodeRequired -= Device_AccessCodeRequired;

            switch (e.ConnectStatus)
            {
                case ConnectStatus.Unauthorized:
                    Message = "Invalid Access Code. Try again.";
                    break;
                case ConnectStatus.DeviceClosingConnection:
                    Message = "Invalid Access Code. Try again.";
                    break;
                default:
                    Message = "Invalid Access Code. Try again.";
                    break;
            }

            if (Response.Attempts >= MAXIMUM_ATTEMPTS)
            {
                Message = "Maximum attempts exceeded!";
            }
            Response.Error = Message;
        }

        /// <summary>
        /// ConnectStatus is recorded either way, but the error is acted on only when an exception
        /// is attached. In manual add, Unauthorized sets the model's ConfirmMode and returns
        /// without error text; outside manual add, Unauthorized leaves Response.Error unchanged.
        /// Unlisted statuses use the exception's message.
        /// </summary>
        protected virtual void Device_Error(object sender, IErrorEventArgs e)
        {
            ConnectStatus = e.ConnectStatus;
            Response.ConnectStatus = e.ConnectStatus;
            Device.Error -= Device_Error;

            if (e.Exception != null)
            {
                if (e.ConnectStatus == ConnectStatus.Timeout)
                {
                    Response.Error = Data.Abstractions.Message.ConnectTimeoutMessage;
                }
                else if (e.ConnectStatus == ConnectStatus.Unauthorized)
                {
                    if (VmLoadedFromManualAddDevice)
                    {
                        Device.Model.ConfirmMode = "1";
                        return;
                    }
                }
                else if (e.ConnectStatus == ConnectStatus.IncompatibleHardware)
                {
                    Response.Error = Data.Abstractions.Message.IncompatibleHardware;
                    Message = Data.Abstractions.Message.IncompatibleHardware;
                }

                else
                {
                    Response.Error = e.Exception.Message;
                }
            }
        }

        /// <summary>
        /// Like the access-code handler, it stores the status, detaches itself and copies Message
        /// into Response.Error. Statuses other than PasswordRequired and InvalidPassword keep the
        /// previous Message unless the attempt limit replaces it.
        /// </summary>
        protected virtual void Device_PasswordRequired(object sender, ICredentialEventArg e)
        {
            ConnectStatus = e.ConnectStatus;
            Response.ConnectStatus = e.ConnectStatus;
            Device.PasswordRequired -= Device_PasswordRequired;

            switch (e.ConnectStatus)
            {
                case ConnectStatus.PasswordRequired:
                    Message = "Password required. Try again.";
                    break;
                case ConnectStatus.InvalidPassword:
                    Message = "Invalid Password. Try Again.";
                    break;
            }

            if (Response.Attempts >= MAXIMUM_ATTEMPTS)
            {
                Message = "Maximum attempts exceeded!";
            }
            Response.Error = Message;
        }

        #endregion

        #region IConnectableViewModel
        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                SetProperty(ref message, value, () => Message);
            }
        }

        public IDiscoveredDeviceViewModel Device { get; protected set; }

        string password = string.Empty;
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                RaisePropertyChanged(() => Password);
            }
        }

        string hostname = string.Empty;
        public string HostName
        {
            get
            {
                return hostname;
            }
            set
            {
                // Same trimming as the response's HostName: leading and trailing spaces go, and
                // null or empty stays as given.
                hostname = !string.IsNullOrEmpty(value) ? value.Trim() : value;
                RaisePropertyChanged(() => HostName);
            }
        }

        string accessCode = string.Empty;
        IValidationRule validationRule;
        string message = string.Empty;
        public string AccessCode
        {
            get
            {
                return accessCode;
            }
            set
            {
                accessCode = value;
                RaisePropertyChanged(() => AccessCode);
            }
        }

        public event EventHandler Canceled;
        /// <summary>
        /// Backing delegate for Connected; the explicit add and remove let OnConnected invoke it
        /// directly.
        /// </summary>
        EventHandler<IConnectableDeviceResponseViewModel> _connectedEvent;
        public event EventHandler<IConnectableDeviceResponseViewModel> Connected
        {
            add
            {
                _connectedEvent += value;
            }
            remove
            {
                _connectedEvent -= value;
            }
        }

        protected IConnectableDeviceResponseViewModel Response;

        /// <summary>
        /// Holds the last status reported by a device event; only this class and subclasses can set
        /// it.
        /// </summary>
        public ConnectStatus ConnectStatus
        {
            get
            {
                return connectstatus;
            }
            protected set
            {
                connectstatus = value;
                RaisePropertyChanged(() => ConnectStatus);
            }
        }

        #endregion
    }
}
