using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Sharelink.App.Infrastructure;
using Sharelink.Data.Abstractions;
using static Sharelink.Data.Abstractions.Dialogs;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.Services;
using Sharelink.Data.Abstractions.Utility;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.Model.Validation;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Plugin.Utility;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Sharelink.Infrastructure.Services
{
    /// <summary>
    /// Connect device service.
    /// </summary>
    public class ConnectDeviceService : IConnectDeviceService
    {
        /// <summary>
        /// The is manually device task completion source.
        /// </summary>
        private TaskCompletionSource<bool> _isManuallyDeviceTaskCompletionSource;

        /// <summary>
        ///  Cancellation token for canceling task 
        /// </summary>
        private CancellationTokenSource _isConnectableCancellationTokenSource;
        /// <summary>
        /// The waiting timer.
        /// </summary>
        private IAdvancedTimer _waitingTimer;
        /// <summary>
        /// The connect wizard.
        /// </summary>
        private IConnectWizardViewModel _connectWizardVM;
        /// <summary>
        /// The error event args.
        /// </summary>
        private EventHandler<IErrorEventArgs> _errorEvent;
        /// <summary>
        /// The suggested destination page index.
        /// </summary>
        private ConnectWizardViewType SuggestedDestinationPageIndex;
        /// <summary>
        /// <c>true</c> if attemping to connect without any data. 
        /// 當沒有任何的data時, 就去試倉試看有沒有連線
        /// </summary>
        private bool _attembingToConnectWithoutAnyData;
        /// <summary>
        /// The get firmware settings http client.
        /// 拿指定的IP底下的setting
        /// </summary>
        private IFirmwareSettingsHttpClient _getFWSettingsHttpClient;

        /// <summary>
        /// The successfully connected event args.
        /// </summary>
        private event EventHandler<IDiscoveredDeviceViewModel> _successfullyConnected;

        /// <summary>
        /// The max connections.
        /// </summary>
        private static int MAX_CONNECTIONS = 64;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is attemping to connect.
        /// </summary>
        /// <value><c>true</c> if attemping to connect; otherwise, <c>false</c>.</value>
        public bool AttemptingToConnect { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectDeviceService"/> class.
        /// </summary>
        public ConnectDeviceService()
        {
            _connectWizardVM = new ConnectWizardViewModel();
            _getFWSettingsHttpClient = new FirmwareSettingsHttpClient(10000);
            _connectWizardVM.DialogChangeRequest += _connectWizardVM_DialogChangeRequest;
        }

        #region ISwitchAlertDialogService Members

        /// <summary>
        /// Occurs when successfully connected.
        /// </summary>
        public event EventHandler<IDiscoveredDeviceViewModel> SuccessfullyConnected
        {
            add { _successfullyConnected += value; }
            remove { _successfullyConnected -= value; }
        }

        /// <summary>
        /// The error event.
        /// </summary>
        public event EventHandler<IErrorEventArgs> Error
        {
            add { _errorEvent += value; }
            remove { _errorEvent -= value; }
        }

        /// <summary>
        /// Raises the error event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void OnError(object sender, IErrorEventArgs e)
        {
            var handler = _errorEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the successfully connected event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="device">Device.</param>
        private void OnSuccessfullyConnected(object sender, IDiscoveredDeviceViewModel device)
        {
            var handler = _successfullyConnected;
            if (handler != null)
            {
                handler(this, device);
            }
        }
        #endregion
        #region IConnectDeviceService Members

        /// <summary>
        /// Handles the dialog change request event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void _connectWizardVM_DialogChangeRequest(object sender, DialogChangeType e)
        {
            if (e == DialogChangeType.Close)
            {
                if (_isConnectableCancellationTokenSource != null)
                {
                    _isConnectableCancellationTokenSource.Cancel();
                }
             }
        }
        /// <summary>
        /// The waiting timer elapsed event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private async void _waitingTimer_Elapsed(object sender, ElapsedTimeEventArgs e)
        {
            if (await IsConnectable(Device.Credentials.HostName))
            {
                await ConnectWithoutUDPData();
            }
            else
            {
                NoConnectionButDeviceAdded();
            }
            StopWaitingManuallyDevice(false);
        }
       
        /// <summary>
        /// Connects without UDP data.
        /// 不透過UDP搜尋
        /// </summary>
        /// <returns>The without d p data.</returns>
        private async Task<bool> ConnectWithoutUDPData()
        {
            if (!await _getFWSettingsHttpClient.RefreshAsync(Device))
            {
                _attembingToConnectWithoutAnyData = true;
                Device.Model.ConnectionCount = "0";
                Device.Model.AccessMode = "Moderated";
                Device.Model.Firmware = "1.00";
                ConnectWizardVM.SetView(ConnectWizardViewType.PAGE_ROLE);
                return await Task.FromResult(true);
            }
            Device.Model.Firmware = "1.00";
            return await Connect(ConnectWizardViewType.NONE, Device);
        }
       

        /// <summary>
        /// Merges the connect data.
        /// </summary>
        public void MergeConnectData()
        {
            Device = Infrastructure.ViewModels.Locator.Current.ElsConnectService.GetActiveDevice();
        }

        #endregion

        #region IConnectDeviceService implementation

        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        /// <value>The device.</value>
        public IDiscoveredDeviceViewModel Device 
        { 
            get{ return ConnectWizardVM.Device; } 
            private set{ ((ConnectWizardViewModel)ConnectWizardVM).Device = value; }
        }

        /// <summary>
        /// Gets the connect wizard.
        /// </summary>
        /// <value>The connect wizard.</value>
        public IConnectWizardViewModel ConnectWizardVM
        {
            get { return _connectWizardVM; }
        }

        /// <summary>
        /// Tries the connect device.
        /// </summary>
        /// <returns>The connect.</returns>
        public async Task<bool> Connect(ConnectWizardViewType connectWizardViewType, IDiscoveredDeviceViewModel device)
        {
            var connected = false;

            Device = device;
            switch (connectWizardViewType)
            {
                case ConnectWizardViewType.NONE:
                    await _getFWSettingsHttpClient.RefreshAsync(Device);
                    return await ConnectFromTaps();
                case ConnectWizardViewType.CONNECT_WITHOUT_UDP_DATA:
                    return await ConnectWithoutUDPData();
                case ConnectWizardViewType.DEFAULT:
                    await _getFWSettingsHttpClient.RefreshAsync(Device);
                    return await ConnectFromDefault();
                case ConnectWizardViewType.PAGE_ROLE:
                    return await ConnectFromRoleView();
                case ConnectWizardViewType.PAGE_PASSWORD:
                    return await ConnectFromPasswordView();
                case ConnectWizardViewType.PAGE_ACCESSCODE:
                    return await ConnectFromAccessCodeView();
                case ConnectWizardViewType.PAGE_ADD_DEVICE:
                    return await ConnectFromAddDeviceView();
            }
            return connected;
        }
         
      
        /// <summary>
        /// Adds the manual device.
        /// </summary>
        public async Task AddManualDevice()
        {
            Device = CreateManulDevice();
            ConnectWizardVM.SetView(ConnectWizardViewType.PAGE_ADD_DEVICE);

            await Task.Delay(1);
        }


        /// <summary>
        /// Creates the manul device.
        /// </summary>
        /// <returns>The manul device.</returns>
        public IDiscoveredDeviceViewModel CreateManulDevice()
        {
            var connectProperty = ConnectProperty.IPAddress;
            var discoveredDvice = CrossUtility.Current.CreateDiscoveredDevice(null);
            discoveredDvice.MacAddress = CrossUtility.Current.Network.CreateMacAddress();
            var device = CrossUtility.Current.CreateDiscoveredDeviceViewModel(discoveredDvice);
            device.CanConnect = false;
            device.Relationship = DiscoveryRelationshipFlags.SameLan | DiscoveryRelationshipFlags.SameSubnet;
            device.ConnectProperty = connectProperty;
            return device;
        }
        /// <summary>
        /// Stops the waiting for manually added device.
        /// </summary>
        /// <param name="value">If set to <c>true</c> value.</param>
        public void StopWaitingManuallyDevice(bool value)
        {
            Locator.Current.DiscoveryService.UnicastDiscovered -= DiscoveryService_UnicastDiscovered;
            WaitingTimer.Stop();
            if (IsManuallyDeviceTaskCompletionSource != null)
                IsManuallyDeviceTaskCompletionSource.SetResult(value);
            IsManuallyDeviceTaskCompletionSource = null;
        }
        #endregion

        #region Device ListenrsList listeners
        /// <summary>
        /// Handles the device error event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void Device_Error(object sender, IErrorEventArgs e)
        {
            OnError(this, e);
        }

        /// <summary>
        /// Handles the device moderator approved event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void Device_ModeratorApproved(object sender, ICredentialEventArg e)
        {
            HandleSuccessfulConnection(Device);
        }

        /// <summary>
        /// Handles the device moderator approval required event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void Device_ModeratorApprovalRequired(object sender, ICredentialEventArg e)
        {
            var device = sender as IDiscoveredDeviceViewModel;
            if (device.Credentials.Role == Role.Moderator) 
            {
                SuggestedDestinationPageIndex = GetPageId(device);
                ConnectWizardVM.SetView(SuggestedDestinationPageIndex);
                if (ConnectWizardVM.IsUserTryingToAddDevice)
                    Infrastructure.ViewModels.Locator.Current.Discovery.Add("ManuallyAdded", device);
            }
        }

        /// <summary>
        /// Gets the index of the page.
        /// </summary>
        /// <returns>The page I.</returns>
        /// <param name="device">Device.</param>
        private ConnectWizardViewType GetPageId(IDiscoveredDeviceViewModel device)
        {
            var nextPage = ConnectWizardViewType.NONE;
            var currentPage = ConnectWizardVM?.CurrentView ?? ConnectWizardViewType.NONE;
            switch (device.ConnectStatus)
            {
                case ConnectStatus.PasswordRequired:
                case ConnectStatus.InvalidPassword:
                case ConnectStatus.ForceModerateapproval:
                    ConnectWizardVM.SetErrorMessage("Invalid Password. Try Again.");
                    nextPage = ConnectWizardViewType.PAGE_PASSWORD;
                    break;
                case ConnectStatus.InvalidAccessCode:
                case ConnectStatus.InvalidCode:
                    if (ConnectWizardVM.IsUserTryingToAddDevice && Infrastructure.ViewModels.Locator.Current.Discovery.Exists(Device))
                    {
                        ConnectWizardVM.SetErrorMessage(string.Format("Device '{0}' already exists", Device.Credentials.HostName));
                        nextPage = ConnectWizardVM.CurrentView;
                    }
                    else
                    {
                        ConnectWizardVM.SetErrorMessage("Invalid Access Code. Try Again.");
                        nextPage = ConnectWizardViewType.PAGE_ACCESSCODE;
                    }
                    break;
                case ConnectStatus.IncompatibleHardware:
                    if (currentPage == ConnectWizardViewType.PAGE_ACCESSCODE || currentPage == ConnectWizardViewType.PAGE_ROLE)
                    {
                        nextPage = ConnectWizardViewType.PAGE_CONNECTION_ERROR;
                    }
                    else
                    {
                        nextPage = currentPage;
                    }
                    break;
                case ConnectStatus.MaxCount:
                    ConnectWizardVM.SetErrorMessage("The maximum number of connections has been exceeded.");
                    nextPage = ConnectWizardViewType.PAGE_CONNECTION_ERROR;
                    break;
                case ConnectStatus.Error:
                case ConnectStatus.IPTableError:
                case ConnectStatus.UnknownError:
                case ConnectStatus.None:
                    nextPage = ConnectWizardViewType.PAGE_CONNECTION_ERROR;
                    break;
                case ConnectStatus.InvalidPort:
                    nextPage = ConnectWizardViewType.SlaveDevice;
                    break;
            }
            return nextPage;
        }

        /// <summary>
        /// Subscribe the specified device.
        /// </summary>
        private void Subscribe()
        {
            UnSubscribe();
            Device.ModeratorApprovalRequired += Device_ModeratorApprovalRequired; 
            Device.ModeratorApproved += Device_ModeratorApproved;
            Device.Error += Device_Error;
        }

        /// <summary>
        /// Unsubscribe.
        /// </summary>
        private void UnSubscribe()
        {
            if (Device != null)
            {
                Device.ModeratorApprovalRequired -= Device_ModeratorApprovalRequired;
                Device.ModeratorApproved -= Device_ModeratorApproved;
                Device.Error -= Device_Error;
            }
        }
        #endregion


        #region Properties

        /// <summary>
        /// Gets a value indicating whether the device is presentation lock out.
        /// </summary>
        private bool IsPresentationLockOut
        {
            get
            {
                return string.Compare(Device?.PresentationMode, PresentationMode.Continuous.ToString(), true) == 0;
            }
        }
        #endregion

        #region Handles connections
        /// <summary>
        /// Connect this instance.
        /// </summary>
        private async Task<bool> Connect()
        {
            if (IsPresentationLockOut)
            {
                CrossDevice.Current.InvokeOnMainThread(() => 
                {
                    CrossUtility.Current.ShowMessageBox("Device Unavailable", "We are unable to connect to this device while it is locked in Expo Mode. Contact an administrator to disable this feature.", "");
                    return;
                });
              
                return await Task.FromResult(false);
            }
            int cnt;
            if (int.TryParse(Device?.Model.ConnectionCount, out cnt))
                if (cnt >= MAX_CONNECTIONS)
                {
                    CrossUtility.Current.ExecuteOnUIThread(() => 
                    {
                        CrossUtility.Current.ShowMessageBox("Maximum Connections", "The maximum number of connections has been exceeded.", "");
                        return;
                    });
                    return await Task.FromResult(false);
                }
            if (!CheckCompatibleFirmWare.IsCompatible(Device?.Model.Firmware))
            {
                HandlingInCompatibleFW(Device);
                return await Task.FromResult(false);
            }
			bool result = false;
			if (!Device.Credentials.ShouldRemember)
            {
                CheckShoudRemeberBeforeConnecting();
                if (Device.Model.IsModerated && Device.Credentials.Role == Role.None) 
                {
                    ConnectWizardVM.SetView(ConnectWizardViewType.PAGE_ROLE);
                }
                else
                {
                    if (!Device.Model.IsModerated && !_attembingToConnectWithoutAnyData)
                        Device.Credentials.Role = Role.Moderator;

                    Subscribe();
                    result = await Device.Connect();
                    if (!result)
                    {
                        SuggestedDestinationPageIndex = GetPageId(Device);
                        ConnectWizardVM.SetView(SuggestedDestinationPageIndex);
                    }
                    else
                    {
                        return await Task.FromResult(HandleSuccessfulConnection(Device));
                    }
                }
            }
            else
            {
                if (Device.Model.IsModerated && Device.Credentials.Role == Role.None)
                {
                    ConnectWizardVM.SetView(ConnectWizardViewType.PAGE_ROLE);
                }
                else
                {
                    if (!Device.Model.IsModerated)
                        Device.Credentials.Role = Role.Moderator;

                    Subscribe();
                    result = await Device.Connect();
                    if (!result)
                    {
                        var oldConnectWizardViewType = ConnectWizardVM.CurrentView;
                        SuggestedDestinationPageIndex = GetPageId(Device);
                        ConnectWizardVM.SetView(SuggestedDestinationPageIndex);

                        if (SuggestedDestinationPageIndex == ConnectWizardViewType.PAGE_PASSWORD && Device.Credentials.RememberPassword && !string.IsNullOrEmpty(Device.Credentials.Password))
                        {
                            ConnectWizardVM.SetErrorMessage("Configuration has changed. Please re-enter credentials.");
                            ConnectWizardVM.SetCheckBoxText("Update Password");
                        }
                        else if (SuggestedDestinationPageIndex == ConnectWizardViewType.PAGE_PASSWORD && Device.Credentials.RememberPassword && string.IsNullOrEmpty(Device.Credentials.Password))
                        {
                            Device.Credentials.RememberPassword = false;
    
                        }
                        else if (SuggestedDestinationPageIndex == ConnectWizardViewType.PAGE_ACCESSCODE && Device.Credentials.RememberAccesscode && !string.IsNullOrEmpty(Device.Credentials.AccessCode) && oldConnectWizardViewType != ConnectWizardViewType.PAGE_ACCESSCODE)
                        {
                            if (CrossDeviceInfo.Current.Platform == Platform.Android || CrossDeviceInfo.Current.Platform == Platform.iOS)
                            {
                                CrossUtility.Current.ExecuteOnUIThread(() => 
                                {
                                    CrossUtility.Current.ShowMessageBox("Configuration Changed", "Configuration has changed. Please re-enter credentials.", "");
                                    return;
                                });

                            }
                            else
                            {
                                ConnectWizardVM.SetErrorMessage("Configuration has changed. Please re-enter credentials.");
                                ConnectWizardVM.SetCheckBoxText("Update Code");
                            }
                        }
                        else if (SuggestedDestinationPageIndex == ConnectWizardViewType.PAGE_CONNECTION_ERROR)
                        {
                            ConnectWizardVM.SetView(ConnectWizardViewType.PAGE_CONNECTION_ERROR);
                        }
                    }
                    else
                    {
                        return await Task.FromResult(HandleSuccessfulConnection(Device));
                    }
                }

            }
            return result;
        }
       
        /// <summary>
        /// 版本不合时
        /// </summary>
        /// <param name="device"></param>
        private async void HandlingInCompatibleFW(IDiscoveredDeviceViewModel device)
        {
            if (string.IsNullOrWhiteSpace(device?.Model.Firmware))
            {
                if (!await IsConnectable( device?.Model.IPAddress??""))
                {

                    CrossUtility.Current.ExecuteOnUIThread(() => 
                    {
                        CrossUtility.Current.ShowMessageBox("Connection Unsuccessful", Message.NoConnectionFor(device?.Model.HostName), "");
                        return;
                    });
                }
                else
                {
                    CrossUtility.Current.ExecuteOnUIThread(() => 
                    {
                        CrossUtility.Current.ShowMessageBox("Incompatible Firmware Version", "Cannot Get Firmware Version.","");
                        return;
                    });
                }
            }
            else
            {
                CrossUtility.Current.ExecuteOnUIThread(() => 
                {
                    CrossUtility.Current.ShowMessageBox("Incompatible Firmware Version", Text.IncompatibleFirmwareVersionMessage(CrossUtility.Current.Version.CurrentVersion, device?.Model.Firmware),"");
                    return;
                });
            }
        }

        /// <summary>
        /// Checks the shoud remeber.
        /// </summary>
        private void CheckShoudRemeberBeforeConnecting()
        {
			ConnectWizardViewType oldConnectWizardViewType = ConnectWizardVM.CurrentView;
            if (!Device.Credentials.ShouldRemember && oldConnectWizardViewType == ConnectWizardViewType.NONE)
            {
                Device.Credentials.Role = Role.None;
                Device.Credentials.AccessCode = string.Empty;
                Device.Credentials.Password = string.Empty;
            }
        }


		/// <summary>
		/// Handles the successful connection.
		/// </summary>
		/// <returns><c>true</c>, if successful connection was handled, <c>false</c> otherwise.</returns>
		/// <param name="device">Device.</param>
		private bool HandleSuccessfulConnection(IDiscoveredDeviceViewModel device)
        {
            UnSubscribe();
            if (ConnectWizardVM.IsUserTryingToAddDevice && !Infrastructure.ViewModels.Locator.Current.Discovery.Exists(device))
                Infrastructure.ViewModels.Locator.Current.Discovery.Add("ManuallyAdded",device);
            ConnectWizardVM.DoneConnectWizard();
            if (device.Credentials.ShouldRemember)
            {
                Infrastructure.ViewModels.Locator.Current.Discovery.AddSingleDeviceToRememberMeHistoryCommand.Execute(device);
            }
            OnSuccessfullyConnected(this, device);
            _attembingToConnectWithoutAnyData = false;
            return true;
        }


        /// <summary>
        /// Async connect
        /// </summary>
        /// <returns>The async connect.</returns>
        private async Task<bool> ConnectFromTaps()
        {
            if (!await IsConnectable(Device?.Model.IPAddress??""))
            {
            CrossUtility.Current.ExecuteOnCallingThread(() => 
            {
                var errorDescription = string.Empty;
                if (Device.Model.PasswordMaskMode)
                {
                    errorDescription = Message.NoConnectionFor(Device?.Model.HostName??"");
                }
                else
                {
                    errorDescription = Message.NoConnectionFor(Device?.Model.HostName + "\r\n" + Device?.Model.AddressField);
                } 
                CrossUtility.Current.ShowMessageBox("Connection Unsuccessful", errorDescription, "");
                return;
            });
             return await Task.FromResult(false);
            }
            return await Connect();
        }
        /// <summary>
        /// Asyncs the connect from default.
        /// </summary>
        /// <returns>The async connect from default.</returns>
        private async Task<bool> ConnectFromDefault()
        {
            Task.Factory.StartNew(() => 
            {
                Infrastructure.ViewModels.Locator.Current.Discovery?.StartCommand.Execute(null);
                Infrastructure.ViewModels.Locator.Current.Discovery?.Resume();
                return;
            });
            if (!await IsConnectable( Device?.Model.IPAddress??""))
            {
                CrossUtility.Current.ExecuteOnCallingThread(() => 
                {
                    CrossUtility.Current.ShowMessageBox("Connection Unsuccessful", Message.NoConnectionFor(Device?.Model.HostName + "\r\n" + Device?.Model.AddressField), "");
                    return;
                });
                return await Task.FromResult(false);
            }
                var dt = DateTime.Now;
                while (!Device.CanConnect)
                {
                    var elsDev = Infrastructure.ViewModels.Locator.Current.Discovery.AllDevices.Where(d => d.Model.MacAddress == Device.Model.MacAddress && d.Model.IPAddress == Device.Model.IPAddress && d.CanConnect).FirstOrDefault();
                    if (elsDev != null)
                        Device = elsDev;
                    var ts = DateTime.Now.Subtract(dt);
                    if (ts.TotalSeconds > 20)
                        break;
                }
                return await Connect();
        }


        /// <summary>
        /// Async connect
        /// </summary>
        /// <returns>The async connect from role view.</returns>
        private async Task<bool> ConnectFromRoleView()
        {
            return await Connect();
        }
        /// <summary>
        /// Async connect
        /// </summary>
        /// <returns>The async connect from password view.</returns>

        private async Task<bool> ConnectFromPasswordView()
        {
            var result = await Connect();
            if (!result)
            {
                switch (Device.ConnectStatus)
                {
                    case ConnectStatus.PasswordRequired:
                    case ConnectStatus.InvalidPassword:
                    case ConnectStatus.ForceModerateapproval:
                        ConnectWizardVM.IncrementConnectAttempts();
                        ConnectWizardVM.SetErrorMessage("Invalid Password. Try Again.");
                        if (ConnectWizardVM.ConnectAttempts >= 3)
                        {
                            if (ConnectWizardVM.IsUserTryingToAddDevice)
                            {
                                NoConnectionButDeviceAdded();
                            }
                            else
                            {
                                ConnectWizardVM.CancelConnectWizard();
                                ShowConnectionUnsuccessfulMessage(false);
                            }
                        }
                        break;
                    case ConnectStatus.IncompatibleHardware:
                        ConnectWizardVM.SetErrorMessage(Message.IncompatibleHardware);
                        break;
                    case ConnectStatus.InvalidAccessCode:
                        if (ConnectWizardVM.IsUserTryingToAddDevice && Infrastructure.ViewModels.Locator.Current.Discovery.Exists(Device))
                        {
                            ConnectWizardVM.SetErrorMessage(string.Format("Device '{0}' already exists", Device.Credentials.HostName));
                        }
                        else
                        {
                            ConnectWizardVM.SetView(ConnectWizardViewType.PAGE_ACCESSCODE);
                        }
                        break;
                    case ConnectStatus.None:
                    case ConnectStatus.Error:
                    case ConnectStatus.IPTableError:
                    case ConnectStatus.UnknownError:
                        ConnectWizardVM.SetErrorMessage("Connection Unsuccessful");
                        break;
                }
            }
            
            if(!result)
            {
                switch(Device.ConnectStatus)
                {
                    case ConnectStatus.PasswordRequired:
                    case ConnectStatus.InvalidPassword:
                    case ConnectStatus.ForceModerateapproval:
                        return result;
                }
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Async connect
        /// </summary>
        /// <returns>The async connect from access code view.</returns>
        private async Task<bool> ConnectFromAccessCodeView()
        {
            var result = await Connect();
            if (!result)
            {
                ConnectWizardVM.IncrementConnectAttempts();
                if (ConnectWizardVM.ConnectAttempts >= 3)
                {
                    if (ConnectWizardVM.IsUserTryingToAddDevice)
                    {
                        NoConnectionButDeviceAdded();
                    }
                    else
                    {
                        ConnectWizardVM.CancelConnectWizard();
                        ShowConnectionUnsuccessfulMessage(false);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Async connect
        /// </summary>
        /// <returns>The async connect from add device view.</returns>
        private async Task<bool> ConnectFromAddDeviceView()
        {
            int timeOut = 10000;
            try
            {
                if (!new IPv4OrIPv6OrHostnameRule().Validate(Device.Credentials.HostName, CultureInfo.CurrentCulture))
                {
                    string hostnameNotification = CrossUtility.Current.Network.IP.LooksLikeAnIPv4orIPv6Address(Device.Credentials.HostName) ?
                        "IP Address" : "Hostname";
                    ConnectWizardVM.SetErrorMessage(string.Format("Invalid {0}", hostnameNotification));
                    Device.Credentials.HostName = string.Empty;
                    return await Task.FromResult(false);
                }
                var newConnectProperty = ConnectProperty.IPAddress;
                var isIpV4Address = CrossUtility.Current.Network.IP.LooksLikeAnIPv4Address(Device.Credentials.HostName);
                if (isIpV4Address)
                {
                    Device.Model.IPAddress = Device.Credentials.HostName;
                    Device.Model.HostName = "Unknown";
                }
                else
                {
                    Device.Model.IPAddress = "Unknown";
                    Device.Model.HostName = Device.Credentials.HostName;
                    newConnectProperty = ConnectProperty.Hostname;
                }
                Device.ConnectProperty = newConnectProperty;

                if (!await IsConnectable(Device.Credentials.HostName))
                {
                    if (!ConnectWizardVM.IsConnectWizardVisible||string.IsNullOrEmpty(Device.Credentials.HostName))
                    {
                        return await Task.FromResult(false);
                    }
					if (CrossDeviceInfo.Current.Platform == Platform.WindowsStore && _isConnectableCancellationTokenSource.IsCancellationRequested)
					{
						_isConnectableCancellationTokenSource = null;
						return await Task.FromResult(false);
					}
					NoConnectionButDeviceAdded();
                    return await Task.FromResult(false);
                }

                await Infrastructure.ViewModels.Locator.Current.DiscoveryService.SetUnicastAddresses(new List<IUnicastAddress>()
                {
                    new UnicastAddress(Device.Model.MacAddress, Device.Credentials.HostName)
                });
                Infrastructure.ViewModels.Locator.Current.DiscoveryService.UnicastDiscovered += DiscoveryService_UnicastDiscovered;

                WaitingTimer.Start(timeOut, false);
                await _getFWSettingsHttpClient.RefreshAsync(Device);
            }
            catch (Exception ex)
            {
				#if DEBUG
				 System.Diagnostics.Debug.Assert(false, ex.Message);
				#endif
				return await Task.FromResult(false);
			}
            return await IsManuallyDeviceTaskCompletionSource.Task;
        }

        /// <summary>
        /// Determines if is connectable the specified host.
        /// </summary>
        /// <returns><c>true</c> if is connectable the specified host; otherwise, <c>false</c>.</returns>
        /// <param name="hostName">Host name.</param>
        private async Task<bool> IsConnectable(string hostName)
        {
            bool isConnectable = false;
			TimeSpan timeOut = TimeSpan.FromMilliseconds(7500);
            try
            {
                if (string.IsNullOrEmpty(hostName))
                {
                    return await Task.FromResult(isConnectable);
                }
				if (CrossDeviceInfo.Current.Platform == Platform.WindowsStore)
				{
                    _isConnectableCancellationTokenSource = new CancellationTokenSource();
					var getHostAddressTask = CrossUtility.Current.Network.GetHostAddressAsync(hostName);
					getHostAddressTask.Wait(_isConnectableCancellationTokenSource.Token);
                    var hostAddress = getHostAddressTask.Result;
					var uri = new Uri("https://" + hostAddress);
					var isRemoteReachableTask = CrossConnectivity.Current.IsRemoteReachable(uri, timeOut);
					isRemoteReachableTask.Wait(_isConnectableCancellationTokenSource.Token);
					isConnectable = isRemoteReachableTask.Result;
				}
				else
				{
					var hostAddress = await CrossUtility.Current.Network.GetHostAddressAsync(hostName);
					var uri = new Uri("https://" + hostAddress);
					isConnectable = await CrossConnectivity.Current.IsRemoteReachable(uri, timeOut);
				}
			}
			catch (Exception)
            {            
			}
			return await Task.FromResult(isConnectable);
        }

        /// <summary>
        /// Handles the discovery service discovered event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private async void DiscoveryService_UnicastDiscovered(object sender, IDiscoveredEventArgs e)
        {
			if (Device == null)
            {
                NoConnectionButDeviceAdded(); 
                return;
            }
            if(Device.ConnectProperty == ConnectProperty.IPAddress && e.Model.IPAddress != Device.Credentials.HostName)
                return;
            if (Device.ConnectProperty == ConnectProperty.Hostname && e.Model.HostName != Device.Credentials.HostName)
                return;

            Locator.Current.DiscoveryService.UnicastDiscovered -= DiscoveryService_UnicastDiscovered;
            await Locator.Current.DiscoveryService.SetUnicastAddresses(new List<IUnicastAddress>());
            Device.Model = e.Model;
            Device.PresentationMode = e.Model.PresentationMode;
            if(Locator.Current.Discovery.Exists(Device))
                {
                ConnectWizardVM.SetErrorMessage(string.Format("Device '{0}' already exists", Device.Credentials.HostName));
                Device.Credentials.HostName = string.Empty;
                StopWaitingManuallyDevice(false);
                return;
            }
            bool result = await Connect();
            StopWaitingManuallyDevice(result);
            if (!result)
            {
                if (ConnectWizardVM.ConnectAttempts >= 3)
                {
                    ConnectWizardVM.CancelConnectWizard();
                    ShowConnectionUnsuccessfulMessage(false);
                }
                else if (Device.ConnectStatus == ConnectStatus.IncompatibleHardware)
                {
                    ConnectWizardVM.SetErrorMessage(Message.IncompatibleHardware);
                }
                else if (IsPresentationLockOut)
                {
                    NoConnectionButDeviceAdded();
                }
                else if (Device.ConnectStatus == ConnectStatus.None ||
                         Device.ConnectStatus == ConnectStatus.Error ||
                         Device.ConnectStatus == ConnectStatus.IPTableError ||
                         Device.ConnectStatus == ConnectStatus.UnknownError)
                {
                    NoConnectionButDeviceAdded();
                }
            }
            else
            {
                ConnectWizardVM.SetErrorMessage("");
            }

        }

        /// <summary>
        /// Noes the connection but device added.
        /// </summary>
        private void NoConnectionButDeviceAdded()
        {
            ConnectWizardVM.CancelConnectWizard();
            ShowConnectionUnsuccessfulMessage(true);
            if (!Infrastructure.ViewModels.Locator.Current.Discovery.Exists(Device))
            {
                try
                {
                    CrossDevice.Current.BeginInvokeOnMainThread(async () => 
                    {
                        Locator.Current.Discovery.Add("ManuallyAdded", Device);
                        int retryCnt = 0;
                        while (true)
                        {
                            retryCnt++;
                            var cnt = Locator.Current.Discovery.MyManuallyAddedDevices.Count;
                            if (retryCnt >= 2)  //just 2 should be far enough
                                break;
                            await Task.Delay(1000);
                        }
                        return;
                    });
                }
                catch (Exception)
                {
                }
                Locator.Current.Discovery.SaveSettings();

            }
        }

        /// <summary>
        /// Shows the connection unsuccessful message.
        /// </summary>
        /// <param name="manuallyAdded">Current connect property.</param>
        private void ShowConnectionUnsuccessfulMessage(bool manuallyAdded)
        {
            if (IsPresentationLockOut)
            {
                return;
            }

            if (CrossDeviceInfo.Current.Platform == Platform.WindowsStore)
            {
                var hostname = Device.Model.HostName;
                var ipAddress = Device.Model.IPAddress;
                if (ipAddress == "Unknown")
                {
                    ipAddress = ipAddress + " IP Address";
                }
  
                var message = manuallyAdded ? "Connection has not been made to this ShareLink Pro:\r\n\r\n{0}\r\n{1}\r\n\r\nThis ShareLink Pro has been added to the list." : "Connection has not been made to this ShareLink Pro:\r\n\r\n{0}\r\n{1}";
                CrossUtility.Current.ExecuteOnUIThread(() => 
                {
                    CrossUtility.Current.ShowMessageBox("Connection Unsuccessful", string.Format(message, hostname, ipAddress), "OK");
                    return;
                });
            }
            else
            {
                var message = manuallyAdded ? "Connection has not been made for this device.\r\n\r\nThis device has been added to the list." : "Connection has not been made for this device.";
                CrossUtility.Current.ExecuteOnUIThread(() => 
                {
                    CrossUtility.Current.ShowMessageBox("Connection Unsuccessful", message, "OK");
                    return;
                });
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the is manually device task completion source.
        /// </summary>
        /// <value>The is manually device task completion source.</value>
        private TaskCompletionSource<bool> IsManuallyDeviceTaskCompletionSource
        {
            get
            {
                if (_isManuallyDeviceTaskCompletionSource == null)
                {
                    _isManuallyDeviceTaskCompletionSource = new TaskCompletionSource<bool>();
                }
                return _isManuallyDeviceTaskCompletionSource;
            }
            set{ _isManuallyDeviceTaskCompletionSource = value; }
        }
     
        /// <summary>
        /// Gets the waiting timer.
        /// </summary>
        /// <value>The waiting timer.</value>
        private IAdvancedTimer WaitingTimer
        {
            get
            {
                if (_waitingTimer == null)
                {
                    _waitingTimer = CrossUtility.Current.CreateTimerInstance();
                    _waitingTimer.Elapsed += _waitingTimer_Elapsed;
                }
                return _waitingTimer;
            }
        }

    }
}
