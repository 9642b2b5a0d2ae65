using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Lanterex.Data.Net;
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Lanterex.Platform.Net;

namespace Lanterex.Data.Abstractions
{
    // Settings class can be accessed in all libraries or code
    public class Settings : INotifyPropertyChanged
    {
        /// <summary>
        /// Until something records otherwise, any closed connection is treated as lost rather than
        /// ended by the user.
        /// </summary>
        private ConnectionClosedIdentity _connectionClosedStatus = ConnectionClosedIdentity.LostConnection; // Indicates type of connection closure: expected (by user) or unexpected (AKA Lost Connection).
        /// <summary>
        /// Filled on first read of SupportedMediaTypes and held only in memory, never in the
        /// settings store.
        /// </summary>
        private IDictionary<string, List<string>> supportedMediaTypes;

        private bool _isConnectedToDevice = false;
        private bool _hasSessionEndedEventHandledByUI = false;

        #region Settings

        /// <summary>
        /// Looked up on every access rather than cached, so persisted values always come from the
        /// current platform store.
        /// </summary>
        private static ISettings AppSettings => Platform.CrossSettings.Current;

        private const string UserNameKey = "username_key"; // key is string used to access value
        private static readonly string UserNameDefault = string.Empty; // value stored with key

        // Implements settings as singleton.  No need for multiple things.
        public static Settings Current => settings ?? (settings = new Settings());
        /// <summary>
        /// The constructor is public, so extra instances can exist. They share the persisted values
        /// but not the in-memory flags or the supported media map.
        /// </summary>
        public Settings() { }
        static Settings settings = null;

        public string UserName
        {
            get { return AppSettings.GetValueOrDefault(UserNameKey, UserNameDefault); }
            set
            {
                // PropertyChanged fires only when the store reports that the value was written.
                if (AppSettings.AddOrUpdateValue(UserNameKey, value))
                {
                    OnPropertyChanged(nameof(UserName));
                }
            }
        }
        public IDictionary<string, List<string>> SupportedMediaTypes
        {
            get
            {
                // Never returns null. The first read creates an empty map.
                if (supportedMediaTypes == null)
                {
                    supportedMediaTypes = new Dictionary<string, List<string>>();
                }
                return supportedMediaTypes;
            }
        }
        /// <summary>
        /// Flags whether the device is connected to the USB-C cable or not
        /// True: is connected
        /// False: is not connected
        /// </summary>
        public bool IsConnectedToDevice
        {
            get => _isConnectedToDevice;
            set
            {
                // Setting the same value again raises no event.
                if (_isConnectedToDevice != value)
                {
                    _isConnectedToDevice = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Flags whether the session ended event has been handled by the UI or not
        /// True: is handled
        /// False: is not handled
        /// </summary>
        public bool HasSessionEndedEventHandledByUI
        {
            get => _hasSessionEndedEventHandledByUI;
            set
            {
                if (_hasSessionEndedEventHandledByUI != value)
                {
                    _hasSessionEndedEventHandledByUI = value;
                    OnPropertyChanged();
                }
            }
        }

        // Indicates what type of connection error was encountered by the user and resulted in the session/connection error event.
        public ConnectionClosedIdentity ConnectionClosedStatus
        {
            get => _connectionClosedStatus;
            set
            {
                if (_connectionClosedStatus != value)
                {
                    // Held only in memory, so it falls back to Unexpectedly for each new instance.
                    _connectionClosedStatus = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is given.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string name = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        #endregion Settings

        #region Recent Devices

        // Added to enable the logic to implement content transfer when app not active - Helix/Content Transfer
        // implemented this codes here in common utils shared by app and extension
        const string RememberMeHistoryAddKey = "rememberme_history_key";
        static readonly string RememberMeHistoryAddDefault = string.Empty;
        /// <summary>
        /// Unlike the other persisted settings, writing this raises no PropertyChanged.
        /// </summary>
        public string RememberMeHistory
        {
            get { return AppSettings.GetValueOrDefault(RememberMeHistoryAddKey, RememberMeHistoryAddDefault); }
            set
            {
                AppSettings.AddOrUpdateValue(RememberMeHistoryAddKey, value);
            }
        }
        // Added to enable the logic to implement content transfer when app not active - Helix/Content Transfer
        const string AllDevicesAddKey = "all_devices_key";
        static readonly string AllDevicesAddDefault = string.Empty;
        /// <summary>
        /// Writing this raises no PropertyChanged either. It is persisted as one string under
        /// all_devices_key.
        /// </summary>
        public string AllDevices
        {
            get { return AppSettings.GetValueOrDefault(AllDevicesAddKey, AllDevicesAddDefault); }
            set
            {
                AppSettings.AddOrUpdateValue(AllDevicesAddKey, value);
            }
        }

        #endregion Recent Devices

        #region Management

        const string FirstRunKey = "first_run";
        /// <summary>
        /// True until something stores false, so a fresh install reads true.
        /// </summary>
        static readonly bool FirstRunDefault = true; // Used to determine if installed version is an update or first time install.
        public bool FirstRun
        {
            get { return AppSettings.GetValueOrDefault(FirstRunKey, FirstRunDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(FirstRunKey, value))
                {
                    OnPropertyChanged(nameof(FirstRun));
                }
            }
        }

        const string LastLoginKey = "last_login";
        /// <summary>
        /// Computed once when the type is first used, so the default is 30 days before that moment
        /// and does not move later.
        /// </summary>
        static readonly DateTime LastLoginDefault = DateTime.Now.AddDays(-30);
        public DateTime LastLogin
        {
            get
            {
                return AppSettings.GetValueOrDefault(LastLoginKey, LastLoginDefault);
            }
            set
            {
                if (AppSettings.AddOrUpdateValue(LastLoginKey, value))
                {
                    OnPropertyChanged(nameof(LastLogin));
                }
            }
        }

        const string LastConnectedKey = "last_connected";
        /// <summary>
        /// A never-stored value reads as the text "Never", not empty.
        /// </summary>
        static readonly string LastConnectedDefault = "Never";
        public string LastConnected
        {
            get
            {
                return AppSettings.GetValueOrDefault(LastConnectedKey, LastConnectedDefault);
            }
            set
            {
                if (AppSettings.AddOrUpdateValue(LastConnectedKey, value))
                {
                    OnPropertyChanged(nameof(LastConnected));
                }
            }
        }
        const string DefaultDeviceKey = "default_device";
        static readonly string DefaultDeviceDefault = string.Empty;
        public string DefaultDevice
        {
            get
            {
                return AppSettings.GetValueOrDefault(DefaultDeviceKey, DefaultDeviceDefault);
            }
            set
            {
                if (AppSettings.AddOrUpdateValue(DefaultDeviceKey, value))
                {
                    OnPropertyChanged(nameof(DefaultDevice));
                }
            }
        }

        #endregion

    }
}
