/*
 * Models one device found by network discovery as a bindable view model. String properties hold
 * the values the device reports, and each setter raises change notification for itself and for
 * computed properties that read it, such as AddressField and DebugString. Update restarts the
 * expiry timer at once, then applies a dictionary of reported values through the main-thread
 * dispatcher and raises Updated. The timer's Elapsed handler measures time since the last
 * StartTimer and, past 11 seconds, tears the timer down and raises DeviceTimeout. Ordering uses
 * the MAC address, and equality also requires the same IP address.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Newtonsoft.Json;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Extensions;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.Utility;
using Sharelink.Plugin;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Model
{
    /// <summary>
    /// Makes the debugger show the ToString text, an address or host name followed by the MAC
    /// address.
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class DiscoveredDevice : ViewModelBase, IDiscoveredDevice
    {
        /// <summary>
        /// Allows us to disable starting or stopping timers for the purpose of debugging.
        /// </summary>
        private bool DEBUGGING_DONT_START_OR_STOP_TIMERS = false;

        /// <summary>
        /// Used to detect redundant calls for our Dispose method.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Backing delegates for the Updated and DeviceTimeout events; the custom accessors combine
        /// and remove handlers on them, and null means no subscribers.
        /// </summary>
        private EventHandler<IDiscoveredDevice> _updated;
        private EventHandler<IDiscoveredDevice> _onTimerTimedOut;
        private bool isUnicast;
        /// <summary>
        /// Backing field for PasswordMaskMode, which is serialized because its property carries no
        /// JsonIgnore.
        /// </summary>
        private bool _passwordMaskMode;

        /// <summary>
        /// Device timer timeout value.
        /// </summary>
        private const double DEVICE_TIMER_TIMEOUT = 10000d; // == 10 seconds.

        /// <inheritdoc />
        public string Id { get; set; }

        /// <summary>
        /// Each instance gets a fresh GUID, which Populate can overwrite when the JSON carries an
        /// Id; Id plays no part in Equals, GetHashCode or CompareTo.
        /// </summary>
        public DiscoveredDevice()
        {
            Id = Guid.NewGuid().ToString();
        }

        private string debugString = string.Empty;

        [JsonIgnore]
        public string DebugString
        {
            // Built anew on every read, e.g. "AM = 'Open', F/W = '', MODE = 'None'" for a new
            // instance; the AccessMode, FullFirmwareVersion and ConfirmMode setters notify
            // DebugString so bindings re-read it.
            get { return $"AM = '{AccessMode}', F/W = '{FullFirmwareVersion}', MODE = '{ConfirmationModeEnum}'"; }
        }

        /// <summary>
        /// Timer used to detect when the device has stopped reporting.
        /// </summary>
        protected IAdvancedTimer DiscoveryTimer { get; set; }

        /// <summary>
        /// Mac address.
        /// </summary>
        private string _macAddress = string.Empty;

        /// <inheritdoc />
        public string MacAddress
        {
            get { return _macAddress; }
            // Assigns and notifies on every set; Update never writes MacAddress, so it keeps
            // whatever was given at creation or by JSON.
            set
            {
                _macAddress = value;
                RaisePropertyChanged(() => MacAddress);
            }
        }

        /// <summary>
        /// MacAddressA
        /// </summary>
        private string _macAddressA = string.Empty;

        /// <inheritdoc />
        public string MacAddressA
        {
            get { return _macAddressA; }
            set
            {
                _macAddressA = value;
                RaisePropertyChanged(() => MacAddressA);
            }
        }

        /// <summary>
        /// MacAddressB
        /// </summary>
        private string _macAddressB = string.Empty;

        /// <inheritdoc />
        public string MacAddressB
        {
            get { return _macAddressB; }
            set
            {
                _macAddressB = value;
                RaisePropertyChanged(() => MacAddressB);
            }
        }

        /// <summary>
        /// IPAddress
        /// </summary>
        private string _ipAddress = string.Empty;

        /// <inheritdoc />
        public string IPAddress
        {
            get { return _ipAddress; }
            set
            {
                _ipAddress = value;
                RaisePropertyChanged(() => IPAddress);
                // AddressField is notified too because it shows IPAddress whenever masking is off.
                RaisePropertyChanged(() => AddressField);
            }
        }

        /// <summary>
        /// IPAddressA
        /// </summary>
        private string _ipAddressA = string.Empty;

        /// <inheritdoc />
        public string IPAddressA
        {
            get { return _ipAddressA; }
            set
            {
                _ipAddressA = value;
                RaisePropertyChanged(() => IPAddressA);
                // Notifies AddressField as well so any binding on it re-reads.
                RaisePropertyChanged(() => AddressField);
            }
        }

        /// <summary>
        /// IPAddressB
        /// </summary>
        private string _ipAddressB = string.Empty;

        /// <inheritdoc />
        public string IPAddressB
        {
            get { return _ipAddressB; }
            set
            {
                _ipAddressB = value;
                RaisePropertyChanged(() => IPAddressB);
                RaisePropertyChanged(() => AddressField);
            }
        }

        /// <summary>
        /// HostName
        /// </summary>
        private string _hostName = string.Empty;

        /// <inheritdoc />
        public string HostName
        {
            get { return _hostName; }
            set
            {
                _hostName = value;
                RaisePropertyChanged(() => HostName);
                RaisePropertyChanged(() => AddressField);
            }
        }

        /// <summary>
        /// Firmware
        /// </summary>
        private string _firmware = string.Empty;
        /// <inheritdoc />
        public string Firmware
        {
            get { return _firmware; }
            set
            {
                _firmware = value;
                RaisePropertyChanged(() => Firmware);
                RaisePropertyChanged(() => DebugString);
            }
        }

        public bool PasswordMaskMode
        {
            get { return _passwordMaskMode; }
            set
            {
                SetProperty(ref _passwordMaskMode, value, () => PasswordMaskMode);
                // SetProperty stores and notifies the flag itself; AddressField then has to be
                // notified because its text switches between the asterisk mask and IPAddress.
                RaisePropertyChanged(() => AddressField);
            }
        }

        /// <summary>
        /// FullFirmwareVersion
        /// </summary>
        private string _fullFirmware = String.Empty;
        /// <summary>
        /// Excluded from JSON, so a device populated from JSON keeps the empty default here until
        /// its first Update.
        /// </summary>
        [JsonIgnore]
        public string FullFirmwareVersion
        {
            get { return _fullFirmware; }
            set
            {
                _fullFirmware = value;
                RaisePropertyChanged(() => FullFirmwareVersion);
                RaisePropertyChanged(() => DebugString);
            }
        }

        /// <summary>
        /// PartNumber
        /// </summary>
        private string _partNumber = string.Empty;

        /// <inheritdoc />
        public string PartNumber
        {
            get { return _partNumber; }
            set
            {
                _partNumber = value;
                RaisePropertyChanged(() => PartNumber);
            }
        }

        /// <summary>
        /// HasAdminPassword
        /// </summary>
        private string _hasAdminPassword = string.Empty;

        /// <inheritdoc />
        [JsonIgnore]
        public string HasAdminPassword
        {
            get { return _hasAdminPassword; }
            set
            {
                _hasAdminPassword = value;
                RaisePropertyChanged(() => HasAdminPassword);
            }
        }

        /// <summary>
        /// ConnectionCount
        /// </summary>
        private string _connectionCount = string.Empty;

        /// <inheritdoc />
        [JsonIgnore]
        public string ConnectionCount
        {
            get { return _connectionCount; }
            set
            {
                // Keeps only positive whole numbers, re-rendered by int.ToString: "3" stays "3"
                // and "007" becomes "7", while "0", "-2", "abc" or null all become empty.
                // AtLeastOneConnected reads this normalized text, so its notification follows.
                int connectionCount = 0;

                if (Int32.TryParse(value, out connectionCount))
                {
                    _connectionCount = connectionCount > 0 ? connectionCount.ToString() : String.Empty;
                }
                else
                {
                    _connectionCount = String.Empty;
                }
                RaisePropertyChanged(() => ConnectionCount);
                RaisePropertyChanged(() => AtLeastOneConnected);
            }
        }

        [JsonIgnore]
        public bool AtLeastOneConnected
        {
            get
            {
                int connectionCount;
                // Reparses the normalized text: an empty string fails to parse and gives false,
                // "1" gives true.
                return Int32.TryParse(ConnectionCount, out connectionCount) && connectionCount > 0;
            }
        }

        /// <summary>
        /// ConfirmMode
        /// </summary>
        private string _confirmMode = "0";

        /// <inheritdoc />
        [JsonIgnore]
        public string ConfirmMode
        {
            get { return _confirmMode; }
            set
            {
                _confirmMode = value;
                RaisePropertyChanged(() => ConfirmMode);
                RaisePropertyChanged(() => DebugString);
            }
        }

        /// <summary>
        /// ConfirmationModeEnum
        /// </summary>
        [JsonIgnore]
        public ConfirmationMode ConfirmationModeEnum
        {
            get
            {
                int confirmMode = 0;
                // TryParse leaves 0 on failure, so an empty or non-numeric ConfirmMode maps to
                // None.
                Int32.TryParse(ConfirmMode, out confirmMode);

                switch (confirmMode)
                {
                    case 0:
                        return ConfirmationMode.None;
                    case 1:
                        return ConfirmationMode.Fixed;
                    case 2:
                        return ConfirmationMode.Random;
                    case 3:
                        return ConfirmationMode.ELSPin;
                    // Any number outside 0 to 3, such as 4 or -1, also falls back to None.
                    default:
                        return ConfirmationMode.None;
                }
            }
        }

        /// <summary>
        /// Determines if the device can be switched via unicast.
        /// </summary>
        [JsonIgnore]
        public bool IsUnicast
        {
            get { return isUnicast; }
            // Neither Update nor JSON touches this flag; it changes only when other code sets it.
            set { SetProperty(ref isUnicast, value, () => IsUnicast); }
        }

        /// <summary>
        /// Indicates whther the device is in an Access Mode that will require moderation to present.
        /// </summary>
        [JsonIgnore]
        public bool IsModerated => AccessModeEnum.Has(Sharelink.Data.Abstractions.Enums.AccessMode.RuntimeModerated) ||
                                   AccessModeEnum.Has(Sharelink.Data.Abstractions.Enums.AccessMode.Moderated);

        /// <summary>
        /// Returns an appropriate display value for string. 
        /// </summary>
        /// <value>
        /// The address field.
        /// </value>
        [JsonIgnore]
        public string AddressField
        {
            get
            {
                // The mask is a fixed run of asterisks whose length does not depend on the
                // address.
                if (PasswordMaskMode)
                {
                    return "***************";
                }

                return IPAddress;
            }
        }

        /// <summary>
        /// Indicates whether the confirmation mode has been set on the device.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is acess code set; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool IsAcessCodeSet
        {
            get
            {
                // Null or empty means no mode. Otherwise any value parsing above zero counts as
                // set, so "2" gives true and "0", "-1" or "abc" give false. Unlike
                // ConfirmationModeEnum, values above 3 such as "5" still count as set.
                if (string.IsNullOrEmpty(ConfirmMode))
                {
                    return false;
                }

                int mode = 0;
                Int32.TryParse(ConfirmMode, out mode);

                return mode > 0;
            }
        }

        /// <summary>
        /// ModelName
        /// </summary>
        private string _modelName = string.Empty;
        public string ModelName
        {
            get { return _modelName; }
            set
            {
                _modelName = value;
                RaisePropertyChanged(() => ModelName);
            }
        }

        private string GetElapsedTime()
        {
            // Formats DiscoveryTimeSpan as hh:mm:ss plus hundredths. For example, 11.5 seconds
            // gives "00:00:11.50" because 500 ms / 10 = 50. Only the Hours component is used, so
            // whole days are dropped.
            return $"{DiscoveryTimeSpan.Hours:00}:{DiscoveryTimeSpan.Minutes:00}:{DiscoveryTimeSpan.Seconds:00}.{(DiscoveryTimeSpan.Milliseconds / 10):00}";
        }

        /// <summary>
        /// Gets or sets the timeout time span.
        /// </summary>
        /// <value>
        /// The timeout time span.
        /// </value>
        protected TimeSpan TimeoutTimeSpan { get; private set; }

        /// <summary>
        /// Gets or sets the discovery start time.
        /// </summary>
        /// <value>
        /// The discovery start time.
        /// </value>
        protected DateTime DiscoveryStartTime { get; private set; }

        /// <summary>
        /// Gets or sets the discovery time span.
        /// </summary>
        /// <value>
        /// The discovery time span.
        /// </value>
        private TimeSpan DiscoveryTimeSpan { get; set; }

        /// <summary>
        /// PresentationMode
        /// </summary>
        private string _presentationMode = Sharelink.Data.Abstractions.Enums.PresentationMode.Disabled.ToString();

        /// <inheritdoc />
        [JsonIgnore]
        public string PresentationMode
        {
            get { return _presentationMode; }
            set
            {
                _presentationMode = value;
                RaisePropertyChanged(() => PresentationMode);
            }
        }

        /// <summary>
        /// AccessMode
        /// </summary>
        private string _accessMode = Sharelink.Data.Abstractions.Enums.AccessMode.Open.ToString();

        /// <inheritdoc />
        public string AccessMode
        {
            get { return _accessMode; }
            set
            {
                _accessMode = value;
                RaisePropertyChanged(() => AccessMode);
                RaisePropertyChanged(() => DebugString);
            }
        }

        /// <summary>
        /// AccessModeEnum
        /// </summary>
        [JsonIgnore]
        public AccessMode AccessModeEnum
        {
            get
            {
                AccessMode accessMode = Sharelink.Data.Abstractions.Enums.AccessMode.Open;

                // Enum.TryParse reads the stored name, or a numeric string, case-sensitively;
                // IsModerated tests its flags through this value.
                Enum.TryParse(AccessMode, out accessMode);
                return accessMode;
            }
        }

        /// <summary>
        /// Processes device update dictionary.
        /// </summary>
        /// <param name="values">The new values for the device.</param>
        public void Update(IDictionary<string, string> values)
        {
            // Restarted before the dispatch and on the calling thread, so every report pushes
            // expiry back by a full 11 seconds even if its values later fail to apply.
            RestartTimer();

            // The assignments run in the delegate handed to BeginInvokeOnMainThread and can
            // therefore complete after Update returns; values is read at that later time.
            CrossDevice.Current.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Keys are read with the indexer in this order. An absent key throws, which
                    // leaves earlier properties updated and skips later ones and the Updated
                    // event.
                    IPAddress = values["IPAddress"];
                    IPAddressA = values["IPAddressA"];
                    IPAddressB = values["IPAddressB"];

                    
                    HostName = values["HostName"];

                    Firmware = values["Firmware"];

                    PartNumber = values["PartNumber"];

                    HasAdminPassword = values["HasAdminPassword"];

                    ConnectionCount = values["ConnectionCount"];
                    ConfirmMode = values["ConfirmMode"];

                    AccessMode = values["AccessMode"];
                    FullFirmwareVersion = values["FullFirmwareVersion"];

                    PresentationMode = values["PresentationMode"];

                    bool maskMode = false;
                    // Only text Boolean.TryParse accepts, such as "true" or "False", is used;
                    // anything else, including an empty string, turns masking off.
                    Boolean.TryParse(values["PasswordMaskMode"], out maskMode);
                    PasswordMaskMode = maskMode;

                    // Reached only when every key above was present, with this device as both
                    // sender and payload.
                    OnUpdated(this, this);
                }
                catch (Exception)
                {
                    // ignored since the dictionary may not contain every key.
                }
            }
            );
        }

        /// <summary>
        /// Starts the timer.
        /// </summary>
        public void StartTimer()
        {
            // With the debugging flag on, no timer is ever created, so DeviceTimeout can never
            // fire.
            if(DEBUGGING_DONT_START_OR_STOP_TIMERS)
            {
                return;
            }

            // Discards any previous timer and creates a new one, so each call replaces the old
            // timer rather than adding another.
            InitializeTimeoutTimer();

            // Expiry is judged against this 11-second span from DiscoveryStartTime, not by
            // counting Elapsed calls.
            TimeoutTimeSpan = new TimeSpan(0, 0, 11);
            DiscoveryTimeSpan = new TimeSpan(0, 0, 0, 0, 0);
            DiscoveryStartTime = DateTime.Now;

            // The timer starts only after the span and start time are reset, so no Elapsed call
            // compares against the previous run's start time.
            DiscoveryTimer?.Start(1000, true);
        }

        /// <summary>
        /// Stops the timer and disposes of it.
        /// </summary>
        public void StopTimer()
        {
            if(DEBUGGING_DONT_START_OR_STOP_TIMERS)
            {
                return;
            }

            // Once Dispose has run this returns early. Before that it stops, disposes and
            // unsubscribes the timer, which is also how OnTimerElapsed ends a run on expiry.
            if (disposedValue == true)
            {
                return;
            }

            UnInitializeTimeoutTimer();
        }

        /// <summary>
        /// Restarts the timer.
        /// </summary>
        private void RestartTimer()
        {
            // StartTimer already throws away the old timer, so a restart needs nothing more.
            StartTimer();
        }

        /// <summary>
        /// Initializes the timeout timer.
        /// </summary>
        private void InitializeTimeoutTimer()
        {
            UnInitializeTimeoutTimer();

            DiscoveryTimer = CrossUtility.Current.CreateTimerInstance();

            DiscoveryTimer.Elapsed += OnTimerElapsed;
        }

        /// <summary>
        /// UnInitializes the timeout timer.
        /// </summary>
        private void UnInitializeTimeoutTimer()
        {
            if (DiscoveryTimer != null)
            {
                // Stops, disposes and unsubscribes in that order, then clears the reference. An
                // exception from any step is logged and leaves DiscoveryTimer set.
                try
                {
                    DiscoveryTimer?.Stop();
                    DiscoveryTimer?.Dispose();
                    var removeHandle = DiscoveryTimer;
                    if (removeHandle != null)
                    {
                        removeHandle.Elapsed -= OnTimerElapsed;
                    }
                    DiscoveryTimer = null;
                }
                catch (Exception e)
                {
                    CrossUtility.Current.DebugLogger.Error(e);
                }
            }
        }

        #region ### EVENTS ###

        /// <inheritdoc />
        public event EventHandler<IDiscoveredDevice> Updated
        {
            // Delegate combine and remove: removing a handler never added leaves the list
            // unchanged, and removing the last one sets the field back to null.
            add { _updated = _updated + value; }
            remove { _updated = _updated - value; }
        }

        /// <inheritdoc />
        public event EventHandler<IDiscoveredDevice> DeviceTimeout
        {
            add { _onTimerTimedOut = _onTimerTimedOut + value; }
            remove { _onTimerTimedOut = _onTimerTimedOut - value; }
        }

        /// <summary>
        /// Raises the Updated event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="IDiscoveredDevice"/> instance containing the event data.</param>
        protected virtual void OnUpdated(object sender, IDiscoveredDevice e)
        {
            // Passes this as sender whatever sender argument is given; the null-conditional skips
            // the call when nobody subscribed.
            _updated?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the DeviceTimeout event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="IDiscoveredDevice"/> instance containing the event data.</param>
        protected virtual void OnDeviceTimeout(object sender, IDiscoveredDevice e)
        {
            // Runs on the thread that invoked OnTimerElapsed, not through the main-thread
            // dispatcher that Update uses.
            _onTimerTimedOut?.Invoke(this, e);
        }

        /// <summary>
        /// Processes the timeout event for the network discovery timer.
        /// </summary>
        /// <param name="sender">The object sending this event.</param>
        /// <param name="e">The elapsed time event args.</param>
        private void OnTimerElapsed(object sender, ElapsedTimeEventArgs e)
        {
            // Elapsed time is the event's SignalTime minus the last StartTimer's
            // DiscoveryStartTime; a start at t and a signal at t plus 11.5 s gives 11.5 s.
            DiscoveryTimeSpan = e.SignalTime - DiscoveryStartTime;

            // Strictly greater, so exactly 11.000 s does not expire, while 11.5 s does.
            if (DiscoveryTimeSpan > TimeoutTimeSpan)
            {
                // The timer is torn down before logging and raising DeviceTimeout so later Elapsed
                // calls do not raise it again.
                StopTimer();
                string msg = $"Device at '{IPAddress}' has EXPIRED!. The elapsed time at expiration is '{GetElapsedTime()}'";
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Warning, msg);

                OnDeviceTimeout(this, this);
            }
        }
        #endregion

        #region ### overrides ###

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Anything that is not an IDiscoveredDevice becomes null through the as-cast and
            // compares unequal.
            return Equals(obj as IDiscoveredDevice);
        }

        /// <inheritdoc />
        public bool Equals(IDiscoveredDevice other)
        {
            // Equal only when MacAddress and IPAddress both match by ordinal string equality; Id
            // and all other properties are ignored.
            return other != null && MacAddress == other.MacAddress && IPAddress == other.IPAddress;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hashes MacAddress alone, which agrees with Equals because equal devices always share
            // a MAC address.
            return this.MacAddress.GetHashCode();
        }

        #endregion

        #region ### IComparable members ###

        /// <inheritdoc />
        public int CompareTo(IDiscoveredDevice other)
        {
            if (other == null)
            {
                // A null other sorts before this device.
                return 1;
            }

            // Culture-sensitive string order on MacAddress, so two devices with the same MAC but
            // different IPs compare as 0 while Equals returns false.
            return this.MacAddress.CompareTo(other.MacAddress);
        }

        #endregion

        #region ### IDisposable members ###

        /// <inheritdoc />
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (DiscoveryTimer != null)
                    {
                        // StopTimer runs while disposedValue is still false, so it really tears
                        // the timer down before the flag is set; later Dispose calls do nothing.
                        StopTimer();

                        DiscoveryTimer?.Dispose();
                        DiscoveryTimer = null;
                    }
                }

                disposedValue = true;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Disposal releases only the expiry timer; the device's values and event handlers stay
            // as they were.
            Dispose(true);
        }

        #endregion

        public override string ToString()
        {
            // Prefers a usable IPAddress, then a usable HostName, treating empty and the literal
            // "Unknown" as unusable. When neither qualifies it still prints IPAddress, e.g.
            // "Unknown, " followed by the MAC.
            if (!string.IsNullOrEmpty(IPAddress) && IPAddress != "Unknown")
            {
                return $"{IPAddress}, {MacAddress}";
            }

            if (!string.IsNullOrEmpty(HostName) && HostName != "Unknown")
            {
                return $"{HostName}, {MacAddress}";
            }

            return $"{IPAddress}, {MacAddress}";
        }
    }
}
