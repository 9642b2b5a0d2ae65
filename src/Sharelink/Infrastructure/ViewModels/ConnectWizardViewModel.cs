/*
 * Runs a multi-page connect wizard for one discovered device. SetView opens or switches pages,
 * sets each page's title, checkbox text and placeholder, resets the attempt counter and raises
 * ConnectWizardViewTypeChanged. CancelConnectWizard and DoneConnectWizard close the wizard.
 * Visibility changes reach the view as DialogChangeRequest events, and text changes as property
 * notifications. Credentials live on Device.Credentials and are cleared or saved according to
 * their remember flags. A ConnectionClosedMessage closes the wizard and may show a message box,
 * which a user-initiated cancel suppresses once through _connectionClosedByUser.
 */
using Lanterex.Platform.Messaging;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Services;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Infrastructure.Messages;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;
using System;
using System.Collections.Generic;

namespace Sharelink.Infrastructure.ViewModels
{
    public class ConnectWizardViewModel : ViewModelBase, IConnectWizardViewModel
    {
        private IDiscoveredDeviceViewModel _device;
        private string _errorMessage;
        private bool _isUserTryingToAddDevice;
        private bool _isConnectWizardVisible;
        private string _connectWizardTitle = string.Empty;
        private string _checkBoxText = string.Empty;
        private string _connectWizardTextPlaceHolder = string.Empty;
        /// <summary>
        /// Has no change notification of its own; views learn the page through
        /// ConnectWizardViewTypeChanged.
        /// </summary>
        private ConnectWizardViewType _currentView;
        /// <summary>
        /// Reset to 0 whenever SetView changes page or DoneConnectWizard runs; only
        /// IncrementConnectAttempts raises it.
        /// </summary>
        private int _connectAttempts;
        /// <summary>
        /// Set only when the user cancels while waiting for approval, so the close notification
        /// that follows does not show a logout or declined message box.
        /// </summary>
        private bool _connectionClosedByUser;

        public ConnectWizardViewModel()
        {
            // Every ConnectionClosedMessage is routed to OnConnectionStatus with its status.
            CrossMessaging.Current.Register<ConnectionClosedMessage>(this, m => OnConnectionStatus(m.ConnectStatus), false);
        }

        private void OnConnectionStatus(ConnectionClosedIdentity status)
        {
            // Only these four statuses reset credentials and close the wizard; any other status
            // skips straight to the visibility check below.
            switch (status)
            {
                case ConnectionClosedIdentity.UserLogout:
                case ConnectionClosedIdentity.InActive:
                case ConnectionClosedIdentity.CurrentConnectionBumped:
                case ConnectionClosedIdentity.UserDeclined:
                    ClearNonRemeberedCredentials();
                    DoneConnectWizard();
                    
                    break;
               
            }
            // DoneConnectWizard hides the wizard only after its awaited call finishes. This check
            // therefore sees whatever visibility holds when that call returns control here.
            if (IsConnectWizardVisible)
            {     
                // A logout or decline is announced only when the user did not cause it; a bumped
                // connection is announced in every case.
                if (status == ConnectionClosedIdentity.UserLogout && _connectionClosedByUser == false)
                {
                    CrossUtility.Current.ExecuteOnUIThread(() =>
                    {
                        CrossUtility.Current.ShowMessageBox("Session Ended", "You have been disconnected from the ShareLink Pro device.", "OK", "");

                    });
                }
                else if (status == ConnectionClosedIdentity.UserDeclined && _connectionClosedByUser == false)
                {
                    CrossUtility.Current.ExecuteOnUIThread(() =>
                    {
                        CrossUtility.Current.ShowMessageBox("Session Ended", "The moderator has declined your access to the session.", "OK", "");

                    });
                }
                else if (status == ConnectionClosedIdentity.CurrentConnectionBumped)
                {
                    CrossUtility.Current.ExecuteOnUIThread(() =>
                    {
                        CrossUtility.Current.ShowMessageBox("Lost Connection", "You have been disconnected from the ShareLink Pro device.", "OK", "");

                    });
                }
                // The flag is cleared only while the wizard is visible, so it suppresses at most
                // one message.
                _connectionClosedByUser = false;

            }
        }

        #region *** Events ***

        /// <summary>
        /// Backing delegate for the explicit add/remove accessors below.
        /// </summary>
        event EventHandler<ConnectWizardViewType> _connectWizardViewTypeChanged;

        public event EventHandler<ConnectWizardViewType> ConnectWizardViewTypeChanged
        {
            add
            {
                _connectWizardViewTypeChanged += value;
            }

            remove
            {
                _connectWizardViewTypeChanged -= value;
            }
        }

        protected virtual void OnConnectWizardViewTypeChanged(object sender, ConnectWizardViewType connectWizardViewType)
        {
            // The sender argument is ignored; handlers always receive this instance.
            _connectWizardViewTypeChanged?.Invoke(this, connectWizardViewType);
        }

        event EventHandler<DialogChangeType> dialogChangeRequest;

        public event EventHandler<DialogChangeType> DialogChangeRequest
        {
            add
            {
                dialogChangeRequest += value;
            }

            remove
            {
                dialogChangeRequest -= value;
            }
        }

        private void OnShowDialogRequired(object sender, DialogChangeType e)
        {
            // Raised only from the IsConnectWizardVisible setter, once per actual visibility
            // change.
            dialogChangeRequest?.Invoke(this, e);
        }

        #endregion

        #region *** Properties and public methods ***        

        #region Device
        public IDiscoveredDeviceViewModel Device
        {
            get
            {
                return _device;
            }
            // Other assemblies can read Device but not replace it.
            internal set
            {
                _device = value;
                RaisePropertyChanged(() => Device);
            }
        }
        #endregion

        #region ErrorMessage
        public string Message
        {
            get
            {
                return _errorMessage;
            }
            private set
            {
                _errorMessage = value;
                RaisePropertyChanged(() => Message);
            }
        }
        #endregion

        #region IsUserTryingToAddDevice
        /// <summary>
        /// Whether the user is explicitly trying to add another device via the connect wizard or if connecting to an already added device
        /// </summary>
        public bool IsUserTryingToAddDevice
        {
            get
            {
                return _isUserTryingToAddDevice;
            }
            private set
            {
                _isUserTryingToAddDevice = value;
                RaisePropertyChanged(() => IsUserTryingToAddDevice);
            }
        }
        #endregion

        /// <summary>
        /// This sets the error message of the current view.
        /// </summary>
        public void SetErrorMessage(string message)
        {
            Message = message;
        }


        /// <summary>
        /// The order matters: SetView clears Message on most pages, so setting the message first
        /// would lose it. For example, switching to PAGE_PASSWORD and then setting "Wrong password"
        /// leaves that text shown.
        /// </summary>
        public void SwitchViewWithErrorMessage(ConnectWizardViewType connectWizardViewType, string message)
        {
            SetView(connectWizardViewType);
            SetErrorMessage(message);
        }

        #region IsConnectWizardVisible
        public bool IsConnectWizardVisible
        {
            get
            {
                return _isConnectWizardVisible;
            }
            private set
            {
                // Assigning the current value again raises neither the property change nor a
                // DialogChangeRequest, so repeated closes produce one Close event.
                if (_isConnectWizardVisible != value)
                {
                    _isConnectWizardVisible = value;
                    RaisePropertyChanged(() => IsConnectWizardVisible);
                    OnShowDialogRequired(this, value ? DialogChangeType.Open : DialogChangeType.Close);
                }
            }
        }
        #endregion

        #region ConnectWizardTitle
        public string ConnectWizardTitle
        {
            get
            {
                return _connectWizardTitle;
            }
            private set
            {
                _connectWizardTitle = value;
                RaisePropertyChanged(() => ConnectWizardTitle);
            }
        }
        #endregion

        #region ConnectWizardCheckBoxText
        public string CheckBoxText
        {
            get
            {
                return _checkBoxText;
            }
            private set
            {
                _checkBoxText = value;
                RaisePropertyChanged(() => CheckBoxText);
            }
        }


        public void SetCheckBoxText(string text)
        {
            CheckBoxText = text;
        }

        #endregion

        #region ConnectWizardTextPlaceHolder
        public string ConnectWizardTextPlaceHolder
        {
            get
            {
                return _connectWizardTextPlaceHolder;
            }
            private set
            {
                _connectWizardTextPlaceHolder = value;
                RaisePropertyChanged(() => ConnectWizardTextPlaceHolder);
            }
        }
        #endregion

        #region CurrentView
        public ConnectWizardViewType CurrentView
        {
            get
            {
                return _currentView;
            }
            private set
            {
                _currentView = value;
            }
        }
        #endregion

        #region ConnectAttempts
        public int ConnectAttempts
        {
            get
            {
                return _connectAttempts;
            }
            private set
            {
                _connectAttempts = value;
            }
        }
        #endregion

        public void CancelConnectWizard()
        {
            // Cancelling clears the credential asked for on the current page and drops its
            // remember flag, so that value is never saved. These cases dereference Device
            // directly, so it must be set while one of these pages is showing.
            switch(CurrentView)
            {
                case ConnectWizardViewType.PAGE_ROLE:
                    Device.Credentials.Role = Role.None;
                    Device.Credentials.RememberRole = false;
                    break;
                case ConnectWizardViewType.PAGE_PASSWORD:
                    Device.Credentials.Password = "";
                    Device.Credentials.RememberPassword = false;
                    break;
                case ConnectWizardViewType.PAGE_ACCESSCODE:
                    Device.Credentials.AccessCode = "";
                    Device.Credentials.RememberAccesscode = false;
                    break;
            }
            // Also drops the other values that are not marked to remember. For example, cancelling
            // on PAGE_PASSWORD with RememberRole true keeps the role but clears the password.
            ClearNonRemeberedCredentials();
            // Leaving the approval wait asks the device to delete this connection. The flag is set
            // first so the resulting close notification is treated as user-initiated.
            if (CurrentView == ConnectWizardViewType.PAGE_WAITING_FOR_APPROVAL && Device != null && Device.Socket != null)
            {
                _connectionClosedByUser = true;
                Device.Socket.SendMessage(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.DeleteConnection(Device.Socket.ConnectionID), true);
            }
            if (CurrentView == ConnectWizardViewType.PAGE_ADD_DEVICE)
            {
                Locator.Current.ConnectDeviceService.StopWaitingManuallyDevice(false);
            }
            // Runs after the clearing above, so only values still marked to remember can be
            // stored.
            SaveRememberedCredentials();
            DoneConnectWizard();
        }

        /// <summary>
        /// async void, so callers continue before the state below is reset. The unicast address
        /// list is emptied first, and the wizard is only hidden and set to NONE once that await
        /// completes.
        /// </summary>
        public async void DoneConnectWizard()
        {
            await Locator.Current.DiscoveryService.SetUnicastAddresses(new List<IUnicastAddress>());
            IsUserTryingToAddDevice = false;
            ConnectAttempts = 0;
            IsConnectWizardVisible = false;
            CurrentView = ConnectWizardViewType.NONE;
        }

        public void SetViewTitle(string title)
        {
            ConnectWizardTitle = title;
        }

        public void SetView(ConnectWizardViewType connectWizardViewType)
        {
            // Set even when the page is already showing; only DoneConnectWizard clears it.
            if (connectWizardViewType == ConnectWizardViewType.PAGE_ADD_DEVICE)
            {
                IsUserTryingToAddDevice = true; 
            }
            // Asking for the page already shown while the wizard is visible does nothing more.
            // That keeps the current error message and attempt count.
            if (connectWizardViewType != CurrentView || !IsConnectWizardVisible)
            {
                IsConnectWizardVisible = true;
                CurrentView = connectWizardViewType;
                ConnectAttempts = 0;
                switch (connectWizardViewType)
                {
                    case ConnectWizardViewType.PAGE_ROLE:
                        SetErrorMessage("");
                        ConnectWizardTitle = "SELECT ROLE";
                        SetCheckBoxText("Remember Role");
                        break;
                    case ConnectWizardViewType.PAGE_PASSWORD:
                        SetErrorMessage("");
                        SetCheckBoxText("Remember Password");

                        // Uses the generic title when there is no device, no chosen role, or the
                        // access mode is User or Network. Otherwise the role's enum name is
                        // upper-cased and followed by PASSWORD, and that text serves as both title
                        // and placeholder.
                        if (Device == null || Device.Credentials.Role == Role.None || Device.Model.AccessModeEnum == AccessMode.User || Device.Model.AccessModeEnum == AccessMode.Network)
                        {
                            ConnectWizardTitle = "ENTER PASSWORD";
                            ConnectWizardTextPlaceHolder = "PASSWORD";
                        }
                        else
                        {
                            string title = $"{Device.Credentials.Role.ToString().ToUpper()} PASSWORD";
                            ConnectWizardTitle = title;
                            ConnectWizardTextPlaceHolder = title;
                        }

                        break;
                    case ConnectWizardViewType.PAGE_ACCESSCODE:
                        SetErrorMessage("");
                        SetCheckBoxText("Remember Code");
                        ConnectWizardTitle = "ENTER CODE";
                        break;
                    case ConnectWizardViewType.PAGE_ADD_DEVICE:
                        SetErrorMessage("");
                        ConnectWizardTitle = "ADD A SHARELINK PRO";
                        break;
                    // Leaves Message untouched so an error set by the caller, as in
                    // SwitchViewWithErrorMessage, stays visible.
                    case ConnectWizardViewType.PAGE_CONNECTION_ERROR:
                        ConnectWizardTitle = "CONNECTION ERROR";
                        break;
                    case ConnectWizardViewType.PAGE_WAITING_FOR_APPROVAL:
                        SetErrorMessage("");
                        // Credentials marked to remember are stored once the device is awaiting
                        // approval, before the outcome is known.
                        SaveRememberedCredentials();
                        ConnectWizardTitle = "WAITING FOR APPROVAL";
                        break;
                }
                // Raised only when the page changed or the wizard was reopened.
                OnConnectWizardViewTypeChanged(this, connectWizardViewType);
            }

        }
        #endregion

        private void SaveRememberedCredentials()
        {
            // Comparing with true treats a null Device or Credentials as not remembering.
            if(Device?.Credentials?.ShouldRemember == true)
            {
                Locator.Current.Discovery.AddSingleDeviceToRememberMeHistoryCommand.Execute(Device);
            }
        }

        public void ClearNonRemeberedCredentials()
        {
            // A null Device makes each comparison false, so nothing is cleared. Credentials itself
            // is not null-checked.
            if (Device?.Credentials.RememberRole == false)
            {
                Device.Credentials.Role = Role.None;
            }
            if (Device?.Credentials.RememberPassword == false)
            {
                Device.Credentials.Password = "";
            }
            if (Device?.Credentials.RememberAccesscode == false)
            {
                Device.Credentials.AccessCode = "";
            }
        }

        /// <summary>
        /// No upper bound is enforced here; the counter goes back to 0 only through SetView or
        /// DoneConnectWizard.
        /// </summary>
        public void IncrementConnectAttempts()
        {
            ConnectAttempts++;
        }
    }
}
