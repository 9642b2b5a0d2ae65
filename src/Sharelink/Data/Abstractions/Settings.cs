/*
 * Keeps user preferences in the Plugin.Settings store and exposes them, together with some
 * in-memory connection state, as properties on one shared instance reached through Current.
 * Persisted properties read a key with a fallback default on each get and write it on each set,
 * raising PropertyChanged only when the store reports the write. In-memory properties keep a
 * backing field and raise PropertyChanged only when the value actually changes. Clear empties the
 * store and then writes several values back, so later reads see those values instead of the
 * defaults.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using Sharelink.Data.Abstractions.Websocket;

namespace Sharelink.Data.Abstractions
{
    /// <summary>
    ///     Static settings class used across ShareLink Mobile.
    ///     Used for singleton pattern.
    /// </summary>
    public class Settings : INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        /// Created on first access to Current and reused after that.
        /// </summary>
        private static Settings settings = null;

        private const string UserNameKey = "username_key";

        private static readonly string UserNameDefault = string.Empty;

        private const string DefaultAudioDeviceKey = "defaultAudioDevice_key";

        private static readonly string DefaultAudioDeviceDefaultString = string.Empty;

        private const string IsNeedToRestoreAudioDefaultKey = "isNeedToRestoreAudioDefault_key";

        private static readonly bool IsNeedToRestoreAudioDefaulValue = false;

        private const string RememberMeAudioKey = "RememberMeAudio_key";

        private static readonly bool RememberMeAudioDefaultValue = false;

        //********************************LOGIN********************************
        private const string RememberMeHistoryAddKey = "rememberme_history_key";

        private static readonly string RememberMeHistoryAddDefault = string.Empty;

        private const string AllDevicesAddKey = "all_devices_key";

        private static readonly string AllDevicesAddDefault = string.Empty;

        private const string FirstRunKey = "first_run";

        /// <summary>
        /// Reads true until something stores false, so a fresh install or a cleared store counts as
        /// a first run.
        /// </summary>
        private static readonly bool FirstRunDefault = true;

        private const string IsLoggingEnabledKey = "is_logging_enabled";

        private static readonly bool IsLoggingEnabledDefault = true;

        private const string LastLoginKey = "last_login";

        /// <summary>
        /// Computed once when the type is first initialized, so the default stays 30 days before
        /// that moment for the life of the process rather than moving with the clock.
        /// </summary>
        private static readonly DateTime LastLoginDefault = DateTime.Now.AddDays(-30);

        private const string LastConnectedKey = "last_connected";

        /// <summary>
        /// Read back only when nothing is stored; Clear stores an empty string, so after Clear the
        /// value is empty rather than "Never".
        /// </summary>
        private static readonly string LastConnectedDefault = "Never";

        private const string DefaultDeviceKey = "default_device";

        private static readonly string DefaultDeviceDefault = string.Empty;

        private const string ElsHostnameKey = "els_hostname";

        private static readonly string ElsHostnameEls = string.Empty;
        #endregion

        /// <summary>
        /// Fetched from CrossSettings on every access rather than cached.
        /// </summary>
        private static ISettings AppSettings
        {
            get { return CrossSettings.Current; }
        }

        public static Settings Current
        {
            // Every caller gets this one instance, so they share its PropertyChanged subscribers
            // and in-memory state.
            get { return settings ?? (settings = new Settings()); }
        }

        public string UserName
        {
            get { return AppSettings.GetValueOrDefault(UserNameKey, UserNameDefault); }
            set
            {
                // Raises PropertyChanged with a literal name, so renaming the property means
                // changing this string too; the same holds for the other persisted setters.
                if (AppSettings.AddOrUpdateValue(UserNameKey, value))
                    OnPropertyChanged("UserName");
            }
        }

        public string DefaultAudioDevice
        {
            get { return AppSettings.GetValueOrDefault(DefaultAudioDeviceKey, DefaultAudioDeviceDefaultString); }
            set
            {
                if (AppSettings.AddOrUpdateValue(DefaultAudioDeviceKey, value))
                    OnPropertyChanged("DefaultAudioDevice");
            }
        }

        public bool IsNeedToRestoreAudioDefaul
        {
            get { return AppSettings.GetValueOrDefault(IsNeedToRestoreAudioDefaultKey, IsNeedToRestoreAudioDefaulValue); }
            set
            {
                if (AppSettings.AddOrUpdateValue(IsNeedToRestoreAudioDefaultKey, value))
                    OnPropertyChanged("IsNeedToRestoreAudioDefaul");
            }
        }

        public bool RememberMeAudio
        {
            get { return AppSettings.GetValueOrDefault(RememberMeAudioKey, RememberMeAudioDefaultValue); }
            set
            {
                if (AppSettings.AddOrUpdateValue(RememberMeAudioKey, value))
                    OnPropertyChanged("RememberMeAudio");
            }
        }

        /// <summary>
        /// Created empty on first read and then shared; callers fill and read its lists, and it is
        /// never written to the store.
        /// </summary>
        IDictionary<string, List<string>> supportedMediaTypes;
        public IDictionary<string, List<string>> SupportedMediaTypes
        {
            get
            {
                if (supportedMediaTypes == null)
                {
                    supportedMediaTypes = new Dictionary<string, List<string>>();
                }
                return supportedMediaTypes;
            }
        }

        /// <summary>
        /// Order matters: the store is cleared first, then the values below are written, so they
        /// end up stored explicitly. FirstRun reads true either way, but LastConnected becomes ""
        /// instead of "Never" and LastLogin becomes the current UTC time. In-memory flags and
        /// SupportedMediaTypes keep their values. DefaultAudioDevice, IsNeedToRestoreAudioDefaul,
        /// RememberMeAudio, IsLoggingStarted and ElsHostname fall back to their defaults.
        /// </summary>
        public void Clear()
        {
            CrossSettings.Current.Clear();
            AllDevices = string.Empty;
            RememberMeHistory = string.Empty;
            FirstRun = true;
            LastLogin = DateTime.UtcNow;
            LastConnected = string.Empty;
            DefaultDevice = string.Empty;
            UserName = string.Empty;
        }

        /// <summary>
        /// Held only in memory, so it starts false on each launch; the same holds for the other
        /// backing fields below.
        /// </summary>
        private bool _workflowConnection;

        public bool WorkflowConnection
        {
            get { return _workflowConnection; }
            set
            {
                // Returning early on an equal value keeps listeners from getting an event when
                // nothing changed.
                if (_workflowConnection == value)
                {
                    return;
                }
                _workflowConnection = value;

                // CallerMemberName supplies "WorkflowConnection" here, so no literal name is
                // needed.
                OnPropertyChanged();
            }
        }

        private bool _isConnectedToDevice;
        public bool IsConnectedToDevice
        {
            get { return _isConnectedToDevice; }
            set
            {
                if (_isConnectedToDevice != value)
                {
                    _isConnectedToDevice = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool _hasSessionEndedEventHandledByUI = false;
        public bool HasSessionEndedEventHandledByUI {
            get { return _hasSessionEndedEventHandledByUI; }
            set {
                if (_hasSessionEndedEventHandledByUI != value)
                {
                    _hasSessionEndedEventHandledByUI = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Starts as ClosedByServer on each launch, not from the store.
        /// </summary>
        private ConnectionClosedIdentity _connectionClosedStatus = ConnectionClosedIdentity.ClosedByServer;
        public ConnectionClosedIdentity ConnectionClosedStatus {
            get { return _connectionClosedStatus; }
            set
            {
                if (_connectionClosedStatus != value)
                {
                    _connectionClosedStatus = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     List of ip-address/hostnames entered in the login pane.
        ///     Used to autocomplete and remember history.
        /// </summary>
        public string RememberMeHistory
        {
            get { return AppSettings.GetValueOrDefault(RememberMeHistoryAddKey, RememberMeHistoryAddDefault); }
            // Writes without raising PropertyChanged; AllDevices below behaves the same.
            set { AppSettings.AddOrUpdateValue(RememberMeHistoryAddKey, value); }
        }

        /// <summary>
        /// List of all devices loaded from ShareLink API.
        /// </summary>
        public string AllDevices
        {
            get { return AppSettings.GetValueOrDefault(AllDevicesAddKey, AllDevicesAddDefault); }
            set { AppSettings.AddOrUpdateValue(AllDevicesAddKey, value); }
        }

        /// <summary>
        ///     Used to track if the user runs the login app for the first time.
        /// </summary>
        public bool FirstRun
        {
            get { return AppSettings.GetValueOrDefault(FirstRunKey, FirstRunDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(FirstRunKey, value))
                    OnPropertyChanged("FirstRun");
            }
        }

        public bool IsLoggingStarted
        {
            // Reads the is_logging_enabled key, which is true when absent.
            get { return AppSettings.GetValueOrDefault(IsLoggingEnabledKey, IsLoggingEnabledDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(IsLoggingEnabledKey, value))
                    OnPropertyChanged("IsLoggingStarted");
            }
        }

        /// <summary>
        /// Last time the user logged in.
        /// </summary>
        public DateTime LastLogin
        {
            get { return AppSettings.GetValueOrDefault(LastLoginKey, LastLoginDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(LastLoginKey, value))
                    OnPropertyChanged("LastLogin");
            }
        }

        /// <summary>
        /// The last ShareLink Mobile device the user connected.
        /// </summary>
        public string LastConnected
        {
            get { return AppSettings.GetValueOrDefault(LastConnectedKey, LastConnectedDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(LastConnectedKey, value))
                    OnPropertyChanged("LastConnected");
            }
        }

        /// <summary>
        /// The default ShareLink Mobile device to connect to at login time.
        /// </summary>
        public string DefaultDevice
        {
            get { return AppSettings.GetValueOrDefault(DefaultDeviceKey, DefaultDeviceDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(DefaultDeviceKey, value))
                    OnPropertyChanged("DefaultDevice");
            }
        }

        public string ElsHostname
        {
            get { return AppSettings.GetValueOrDefault(ElsHostnameKey, ElsHostnameEls); }
            set
            {
                if (AppSettings.AddOrUpdateValue(ElsHostnameKey, value))
                    OnPropertyChanged("ElsHostname");
            }
        }

        /// <summary>
        /// Raised by most setters; RememberMeHistory and AllDevices never raise it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        private void OnPropertyChanged([CallerMemberName] string name = "")
        {
            // With no subscribers, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

}
