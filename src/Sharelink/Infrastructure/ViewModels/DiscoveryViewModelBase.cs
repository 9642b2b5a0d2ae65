/*
 * Keeps the device list of a discovery screen as several observable groups of device view models,
 * all matched by MAC address, and writes the user's choices to settings as JSON. Discovery service
 * events flow in through the discovered, updated and timeout handlers: new devices go through
 * Add(key, device), updates swap in a fresh Model, and timeouts clear CanConnect while keeping
 * stored entries. The private DeviceCollection is the master list, and AllDevices is rebuilt from
 * it for display. DevicesGrouped holds the groups the UI actually shows. While the screen is
 * visible, a 3000 ms timer re-sends the unicast addresses of manual, recent, favorite and default
 * devices to the service. LoadSettings fills every group from settings, and SaveSettings writes
 * them back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Lanterex;

using Lanterex.Platform;
using Lanterex.Platform.Messaging;

using Humanizer;

using Newtonsoft.Json;

using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Collections;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Data.Abstractions.Extensions;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.Services;
using Sharelink.Data.Abstractions.Utility;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.Toolkit.Helpers;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.ViewModels
{
    /// <summary>
    /// Abstract base for discovery screens. The four discovery handlers are protected virtual, so
    /// derived classes can replace how discovered, updated, timed-out and requested events are
    /// handled. NoDevicesDetected has a protected setter and is called without a null check in
    /// several places below, so a derived class must assign it before any removal, refresh, search
    /// or filter update runs.
    /// </summary>
    public abstract class DiscoveryViewModelBase : ViewModelBase, IDiscoveryViewModel
    {
        #region events

        /// <summary>
        /// Raised with null event args when a remember-me entry is removed, when the whole history
        /// is cleared, and also on every read of RememberMeHistoryNotEmpty.
        /// </summary>
        public event PropertyChangedEventHandler ShouldRememberChanged;

        #endregion events

        #region fields

        /// <summary>
        /// Toolbar sort icon name. ExecuteSort and ExecuteSortWithDirection switch it between this
        /// value and the "_desc" variant, depending on the chosen order.
        /// </summary>
        private string _discoFilterIcon = "icn_toolbar_sort.png";
        private RelayCommand _refreshCommand;
        private string _searchFilterText = string.Empty;
        private RelayCommand _startCommand;
        private RelayCommand _stopCommand;
        private RelayCommand _sortCommand;
        private RelayCommand _sortCommandWithDirection;
        private IDiscoveredDeviceViewModel _defaultDevice;
        /// <summary>
        /// Index of the selected filter tab. ExecuteRefreshCommandAsync rebuilds the discovered
        /// list only while this is 0.
        /// </summary>
        private int _currentPosition;
        /// <summary>
        /// Master list of device view models, checked by MAC address before any add. It is not
        /// observable. LoadSettings and ReplaceCollections assign a brand-new List to it, so a lock
        /// taken on this field guards only the instance that was current when the lock was taken.
        /// </summary>
        private IList<IDiscoveredDeviceViewModel> DeviceCollection;
        private IViewModelBase _selectedSortItem;
        private IViewModelBase _selectedSortItemAndDirection;
        private SortDirection _selectedSortDireciton;

        /// <summary>
        /// Created in the public constructor. It only runs between OnAppearing, which subscribes
        /// and starts it, and OnDisappearing, which unsubscribes and stops it.
        /// </summary>
        private IAdvancedTimer _manualDiscoveredDeviceTimer;

        #endregion fields

        #region ctor
        /// <summary>
        /// Groups currently shown by the UI, in display order. AddGroup appends AllDevices and
        /// inserts MyRecentlyUsedDevices at index 0, so the last-connected group, when present, is
        /// always shown first.
        /// </summary>
        public ObservableRangeCollection<ObservableGroup<string, IDiscoveredDeviceViewModel>> DevicesGrouped { get; } = new ObservableRangeCollection<ObservableGroup<string, IDiscoveredDeviceViewModel>>();
        /// <summary>
        /// The keys given to these groups are the same literal strings that Add(key, device),
        /// AddGroup, HasGroup and RemoveGroup compare against with a case-sensitive compare.
        /// Changing a key here means changing those literals too.
        /// </summary>
        public ObservableGroup<string, IDiscoveredDeviceViewModel> MyDiscoveredDevices { get; } = new ObservableGroup<string, IDiscoveredDeviceViewModel>("Discovered");
        public ObservableGroup<string, IDiscoveredDeviceViewModel> AllDevices { get; } = new ObservableGroup<string, IDiscoveredDeviceViewModel>("All ShareLink Pro Devices");
        public ObservableGroup<string, IDiscoveredDeviceViewModel> MyFavoriteDevices { get; } = new ObservableGroup<string, IDiscoveredDeviceViewModel>("Favorites");
        public ObservableGroup<string, IDiscoveredDeviceViewModel> MyManuallyAddedDevices { get; } = new ObservableGroup<string, IDiscoveredDeviceViewModel>("ManuallyAdded");
        /// <summary>
        /// Holds at most one device. Add with the "Last Connected Device" key replaces its whole
        /// content with the new device, and LoadSettings loads either zero or one device into it.
        /// </summary>
        public ObservableGroup<string, IDiscoveredDeviceViewModel> MyRecentlyUsedDevices { get; } = new ObservableGroup<string, IDiscoveredDeviceViewModel>("Last Connected Device");
        /// <summary>
        /// Devices whose credentials the user chose to remember, newest first. They are stored
        /// apart from the other groups, under Settings.RememberMeHistory.
        /// </summary>
        public ObservableGroup<string, IDiscoveredDeviceViewModel> RememberMeHistory { get; } = new ObservableGroup<string, IDiscoveredDeviceViewModel>("RememberMeHistory");

        /// <summary>
        /// Shared setup, reached only by chaining from the public constructor. It builds the tab
        /// list, saves settings when the recent group is reset, and creates the three remember-me
        /// commands, whose closures capture this instance.
        /// </summary>
        private DiscoveryViewModelBase()
        {
            this.DeviceCollection = new List<IDiscoveredDeviceViewModel>();
            this.TabFilterCollection = new ObservableRangeCollection<IDiscoveryFilterTab>();

            // The three tabs carry the indices 0, 1 and 2, in the order they are listed here.
            this.TabFilterCollection.Add(new DiscoveryFilterTab(0) { Title = TabText.All, Icon = Icons.Row.Filter_AllTab });
            this.TabFilterCollection.Add(new DiscoveryFilterTab(1) { Title = TabText.Favorites, Icon = Icons.Row.Filter_FavTab });
            this.TabFilterCollection.Add(new DiscoveryFilterTab(2) { Title = TabText.ManuallyAdded, Icon = Icons.Row.Filter_ManualTab });


            // Add and Remove actions on the recent group do not save here; only a Reset does.
            // While the app is still loading, no save happens at all, so if LoadSettings runs
            // during loading, its ReplaceRange does not write the data it has just read straight
            // back.
            this.MyRecentlyUsedDevices.CollectionChanged += (s, e) =>
            {
                // save settings only when the XFApp done loading AND
                // we detected last connected changed
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset &&
                    !Locator.Current.IsXamarinFormsAppLoading)
                {
                    this.SaveSettings();
                }
            };


            #region commands

            // Throws InvalidOperationException unless the device's Credentials.ShouldRemember is
            // true. Otherwise the device is placed at index 0, and any older entry with the same
            // MAC is dropped first, so each MAC appears once with the newest first. Example:
            // history [A, B] plus B gives [B, A], and history [A, B] plus a new device C gives [C,
            // A, B].
            this.AddSingleDeviceToRememberMeHistoryCommand = new RelayCommand<IDiscoveredDeviceViewModel>((d) =>
            {
                if (!d.Credentials.ShouldRemember)
                {
                    throw new InvalidOperationException("At least one 'ICredentials.Remember(xxx)' property must be set to 'true' before you can qualify this device to be saved in the 'Remember Me' History! ");
                }

                // RememberMeHistory is observable and bound to the UI, so it is changed only on
                // the UI thread. The save and the notification run in the same callback, after the
                // change is made.
                CrossUtility.Current.ExecuteOnUIThread(() =>
                {
                    var find = this.RememberMeHistory.FindMatch(d.Model.MacAddress);
                    if (find == null)
                    {
                        this.RememberMeHistory.Insert(0, d);
                    }
                    else
                    {
                        // The old entry is removed by the instance that FindMatch returned, not by
                        // d, because d may be a different view model object for the same MAC.
                        this.RememberMeHistory.Remove(find);
                        this.RememberMeHistory.Insert(0, d);
                    }

                    this.SaveSettings();
                    // Raising this change makes bindings read RememberMeHistoryNotEmpty again, and
                    // that getter in turn raises ShouldRememberChanged.
                    this.RaisePropertyChanged(() => this.RememberMeHistoryNotEmpty);
                });

            }, false);

            // Looks up the entry by MAC. If none matches, nothing is removed, nothing is saved and
            // no event is raised.
            this.RemoveSingleDeviceFromRememberMeHistoryCommand = new RelayCommand<IDiscoveredDeviceViewModel>((d) =>
            {
                CrossUtility.Current.ExecuteOnUIThread(() =>
                {
                    var found = this.RememberMeHistory.FindMatch(d.Model.MacAddress);
                    if (found != null)
                    {
                        this.RememberMeHistory.Remove(found);
                        this.RaisePropertyChanged(() => found.Credentials.RememberMeHistoryParametersSaved);
                        this.SaveSettings();
                        this.RaisePropertyChanged(() => this.RememberMeHistoryNotEmpty);
                        this.ShouldRememberChanged?.Invoke(this, null);
                    }
                });
            }, false);

            // Empties the whole history on the UI thread, saves the now-empty history, then
            // notifies both the RememberMeHistoryNotEmpty binding and ShouldRememberChanged
            // listeners.
            this.RemoveAllDevicesFromRememberMeHistoryCommand = new RelayCommand(() =>
            {
                CrossUtility.Current.ExecuteOnUIThread(() =>
                {
                    this.RememberMeHistory.Clear();
                    this.SaveSettings();
                    this.RaisePropertyChanged(() => this.RememberMeHistoryNotEmpty);
                    this.ShouldRememberChanged?.Invoke(this, null);
                });
            }, false);

            #endregion commands
        }

        /// <summary>
        /// A null service throws ArgumentNullException. Otherwise the service's four events are
        /// wired to the virtual handlers, the All group is shown, and the refresh timer is created
        /// but not yet started.
        /// </summary>
        public DiscoveryViewModelBase(IDiscoveryService disco)
            : this()
        {
            this.Discovery = disco ?? throw new ArgumentNullException("'IDiscoveryService' is null");

            this.Discovery.Discovered += this.OnDeviceDiscovered;
            this.Discovery.DeviceTimeout += this.OnDeviceTimedOut;
            this.Discovery.Updated += this.OnDeviceUpdated;
            this.Discovery.DiscoveryRequested += this.OnDiscoveryRequested;

            // From here on, the All group is always shown. The "Last Connected Device" group is
            // added only later, by Add or by UpdateAllFilterUI.
            this.AddGroup("All ShareLink Pro Devices");

            this._manualDiscoveredDeviceTimer = CrossUtility.Current.CreateTimerInstance();
        }

        #endregion ctor

        #region publicMethod

        /// <summary>
        /// Timer tick. It does nothing while the connect wizard reports that the user is adding a
        /// device, or when there are no manual, recent, favorite or manual default devices.
        /// Otherwise it rebuilds the unicast target list and hands it to the service. The method is
        /// async void, so the timer does not wait for the two SetUnicastAddresses calls to finish.
        /// </summary>
        private async void _manualDiscoveredDeviceTimer_Elapsed(object sender, ElapsedTimeEventArgs e)
        {
            if (Locator.Current.ConnectDeviceService.ConnectWizardVM.IsUserTryingToAddDevice)
            {
                return;
            }

            var devices = this.GetDevicesForManualRefresh();

            if (devices.Count == 0)
            {
                return;
            }

            var list = new List<IUnicastAddress>(devices.Count);
            foreach (var item in devices)
            {
                string ipOrHostname = item.ConnectProperty == ConnectProperty.IPAddress ? item.Model.IPAddress : item.Model.HostName;
                list.Add(new UnicastAddress(item.Model.MacAddress, ipOrHostname));

            }

            // An empty list is sent first and the full list second, so on every tick the service
            // gets a clear followed by the complete current set, rather than only the changes.
            await this.Discovery.SetUnicastAddresses(new List<IUnicastAddress>(0));

            await this.Discovery.SetUnicastAddresses(list);

        }

        /// <summary>
        /// The timer is started with 3000 ms and true. Calls must alternate with OnDisappearing:
        /// calling OnAppearing twice in a row would subscribe the Elapsed handler twice, and each
        /// tick would then run the refresh twice.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            this._manualDiscoveredDeviceTimer.Elapsed += this._manualDiscoveredDeviceTimer_Elapsed;
            this._manualDiscoveredDeviceTimer.Start(3000d, true);
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            this._manualDiscoveredDeviceTimer.Elapsed -= this._manualDiscoveredDeviceTimer_Elapsed;
            this._manualDiscoveredDeviceTimer.Stop();

        }

        /// <summary>
        /// Pause and Resume only pass the call on to the discovery service; no group is changed.
        /// </summary>
        public void Pause()
        {
            Discovery?.Pause();
        }

        public void Resume()
        {
            Discovery?.Resume();
        }



        #endregion publicMethod

        #region privateProperties

        /// <summary>
        /// Assigned once in the public constructor and never null afterwards, because a null
        /// service throws there.
        /// </summary>
        protected IDiscoveryService Discovery { get; private set; }

        #endregion privateProperties

        #region privateMethods

        /// <summary>
        /// Looks up the timed-out device in the master list by MAC, ignoring case. If found, its
        /// user count is set to "0", the Timeout flag is added, its badge is reset, and it goes
        /// through Remove(vm, true), which leads to RemoveWhenTimeout. Stored copies in the recent,
        /// favorite and manual groups are then marked as unable to connect, whether or not the
        /// master list held the device.
        /// </summary>
        protected virtual void OnDeviceTimedOut(object sender, IDiscoveredDevice e)
        {
            IDiscoveredDeviceViewModel vm = null;

            lock (DeviceCollection)
            {
                // Scans from the end and stops at the first match, so if the list held more than
                // one entry with this MAC, the one with the highest index is used.
                for (var i = DeviceCollection.Count - 1; i >= 0; i--)
                {
                    var model = DeviceCollection[i].Model;
                    if (string.Compare(model.MacAddress, e.MacAddress, true) == 0)
                    {
                        vm = DeviceCollection[i];
                        CrossUtility.Current.DebugLogger.Trace(LogLevel.Trace, $"OnDeviceTimedOut({model.IPAddress}:{e.IPAddress})", "OnDeviceTimedOut");
                        break;
                    }
                }
            }

            if (vm != null)
            {
                // Each of these changes is made before Remove, so any entry that survives removal
                // (manual, favorite, last connected or default) keeps the timed-out state.
                vm.Model.ConnectionCount = "0";
                vm.Relationship |= DiscoveryRelationshipFlags.Timeout;
                vm.ConnectionCountBadgeIcon = Icons.Row.DefaultNoImage;

                Remove(vm, true);
            }

            // pertaining to  19648: All stored credentials and settings should remain upon device timeout
            lock (MyRecentlyUsedDevices)
            {
                var found = MyRecentlyUsedDevices.FindMatch(e.MacAddress);
                if (found != null)
                {
                    found.CanConnect = false;
                }
            }

            lock (MyFavoriteDevices)
            {
                var found = MyFavoriteDevices.FindMatch(e.MacAddress);
                if (found != null)
                {
                    found.CanConnect = false;
                }
            }

            lock (MyManuallyAddedDevices)
            {
                var found = MyManuallyAddedDevices.FindMatch(e.MacAddress);
                if (found != null)
                {
                    found.CanConnect = false;
                }
            }

            // Posts one NotificationMessage per shown group to the main thread, with the group and
            // its key. Each iteration's lambda captures that iteration's own group variable.
            foreach (var group in DevicesGrouped)
            {
                CrossDevice.Current.BeginInvokeOnMainThread(() =>
                {
                    CrossMessaging.Current.Send(new NotificationMessage(
                        group, group.Key));
                });
            }
        }

        /// <summary>
        /// Gives every view model that matches the updated device its fresh Model and marks it
        /// connectable again. This covers the master list, the recent, remember-me, favorite and
        /// manual groups, and then every group in DevicesGrouped. Matching uses the FindMatch
        /// overload that takes the device model.
        /// </summary>
        protected virtual void OnDeviceUpdated(object sender, IDiscoveredDevice e)
        {
            IDiscoveredDeviceViewModel vm = null;

            // All five lookups run under the master list's lock only; the groups themselves are
            // not locked in this block.
            lock (DeviceCollection)
            {
                vm = DeviceCollection.FindMatch(e);
                if (vm != null)
                {
                    vm.Model = e;
                    vm.CanConnect = true;
                }

                vm = MyRecentlyUsedDevices.FindMatch(e);
                if (vm != null)
                {
                    vm.Model = e;
                    vm.CanConnect = true;
                }

                vm = RememberMeHistory.FindMatch(e);
                if (vm != null)
                {
                    vm.Model = e;
                    vm.CanConnect = true;
                }

                vm = MyFavoriteDevices.FindMatch(e);
                if (vm != null)
                {
                    vm.Model = e;
                    vm.CanConnect = true;
                }

                vm = MyManuallyAddedDevices.FindMatch(e);
                if (vm != null)
                {
                    vm.Model = e;
                    vm.CanConnect = true;
                }
            }

            // AllDevices and the recent group are themselves in DevicesGrouped, so their items may
            // be assigned a second time here, with the same values.
            lock (DevicesGrouped)
            {
                for (var i = DevicesGrouped.Count - 1; i >= 0; i--)
                {
                    var group = DevicesGrouped[i];
                    lock (group)
                    {
                        vm = group.FindMatch(e);
                        if (vm != null)
                        {
                            vm.Model = e;
                            vm.CanConnect = true;
                        }
                    }
                }
            }

            // As in the timeout handler, every shown group gets a NotificationMessage on the main
            // thread after its items have been updated.
            foreach (var group in DevicesGrouped)
            {
                CrossDevice.Current.BeginInvokeOnMainThread(() =>
                {
                    CrossMessaging.Current.Send(new NotificationMessage(
                        group, group.Key));
                });
            }
        }

        /// <summary>
        /// Left empty so that derived classes can respond to discovery requests.
        /// </summary>
        protected virtual void OnDiscoveryRequested(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Hands the new device to CrossUtility.AddDeviceOnUIThread. Any exception is logged with
        /// its message and goes no further, so it does not reach the discovery service that raised
        /// the event.
        /// </summary>
        protected virtual void OnDeviceDiscovered(object sender, IDiscoveredEventArgs e)
        {
            try
            {
                CrossUtility.Current.AddDeviceOnUIThread(this, e);
            }
            catch (Exception ex)
            {
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Error, ex.Message, "OnDeviceDiscovered");
            }
        }

        /// <summary>
        /// Builds the devices that are refreshed by unicast. The default device comes first, if it
        /// is manual, followed by the manual, recent and favorite groups, and then duplicate MACs
        /// are removed. The 20 is only the starting capacity, not a limit. Example: default D
        /// (manual), manual [D, M], recent [R], favorites [M] gives 5 entries before and 3 distinct
        /// MACs after.
        /// </summary>
        protected List<IDiscoveredDeviceViewModel> GetDevicesForManualRefresh()
        {
            var devices = new List<IDiscoveredDeviceViewModel>(20);
            if (this.DefaultDevice != null && this.DefaultDevice.IsManualDevice)
            {
                devices.Add(DefaultDevice);
            }

            devices.AddRange(MyManuallyAddedDevices.ToList());
            devices.AddRange(MyRecentlyUsedDevices.ToList());
            devices.AddRange(MyFavoriteDevices.ToList());

            return ObservableGroupExtensions.DistinctBy(devices, d => d.Model.MacAddress).ToList();
        }

        #endregion privateMethods

        #region publicProperties

        public ObservableRangeCollection<IDiscoveryFilterTab> TabFilterCollection { get; private set; }
        /// <summary>
        /// Must be set by the derived class. RemoveWhenTimeout, ClearFavorite, UpdateAllFilterUI,
        /// ExecuteRefreshCommandAsync and ManageDiscoveryGroups call it without checking for null.
        /// </summary>
        public IDiscoveryNoDevicesFoundViewModel NoDevicesDetected { get; protected set; }
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value stays the
        /// same.
        /// </summary>
        public int CurrentPosition
        {
            get { return _currentPosition; }
            set
            {
                _currentPosition = value;
                this.RaisePropertyChanged(() => CurrentPosition);
            }
        }

        /// <summary>
        /// Makes the given device the only holder of LastConnected. The flag is first removed from
        /// every item in the master list and in every shown group, then added to the device. The
        /// add sits in the finally block, so the device is flagged even if clearing the others
        /// throws (that exception is logged).
        /// </summary>
        private void SetAsLastConnected(IDiscoveredDeviceViewModel device)
        {
            try
            {
                lock (this.DeviceCollection)
                {
                    for (var i = this.DeviceCollection.Count - 1; i >= 0; i--)
                    {
                        var d = this.DeviceCollection[i];
                        d.Relationship = d.Relationship.Remove(DiscoveryRelationshipFlags.LastConnected);
                    }
                }

                foreach (var g in this.DevicesGrouped)
                {
                    lock (g)
                    {
                        for (var i = g.Count - 1; i >= 0; i--)
                        {
                            var d = g[i];
                            d.Relationship = d.Relationship.Remove(DiscoveryRelationshipFlags.LastConnected);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CrossUtility.Current.DebugLogger.Error(ex);
            }
            finally
            {
                device.Relationship = device.Relationship.Add(DiscoveryRelationshipFlags.LastConnected);
            }
        }

        /// <summary>
        /// The Add action first runs itself with Remove, which clears Default everywhere, then puts
        /// Default on the first MAC match in the master list, discovered, favorite, manual, recent
        /// and All. The Remove action ignores the device and clears Default on every item in those
        /// six collections, so afterwards no item is flagged Default at all.
        /// </summary>
        private void UpdateDefaultFlagForAllCollections(IDiscoveredDeviceViewModel device, DiscoveryRelationshipAction action)
        {
            if (action == DiscoveryRelationshipAction.Add)
            {
                // reconiling
                UpdateDefaultFlagForAllCollections(device, DiscoveryRelationshipAction.Remove);

                var found = this.DeviceCollection.FindMatch(device.Model.MacAddress);
                if (found != null)
                {
                    found.Relationship = found.Relationship.Add(DiscoveryRelationshipFlags.Default);
                }

                found = this.MyDiscoveredDevices.FindMatch(device.Model.MacAddress);
                if (found != null)
                {
                    found.Relationship = found.Relationship.Add(DiscoveryRelationshipFlags.Default);
                }

                found = this.MyFavoriteDevices.FindMatch(device.Model.MacAddress);
                if (found != null)
                {
                    found.Relationship = found.Relationship.Add(DiscoveryRelationshipFlags.Default);
                }

                found = this.MyManuallyAddedDevices.FindMatch(device.Model.MacAddress);
                if (found != null)
                {
                    found.Relationship = found.Relationship.Add(DiscoveryRelationshipFlags.Default);
                }

                found = this.MyRecentlyUsedDevices.FindMatch(device.Model.MacAddress);
                if (found != null)
                {
                    found.Relationship = found.Relationship.Add(DiscoveryRelationshipFlags.Default);
                }

                found = this.AllDevices.FindMatch(device.Model.MacAddress);
                if (found != null)
                {
                    found.Relationship = found.Relationship.Add(DiscoveryRelationshipFlags.Default);
                    return;
                }

                return;
            }

            // The Remove path walks each collection backwards and changes flags only; no item is
            // added or removed.
            for (var i = this.DeviceCollection.Count - 1; i >= 0; i--)
            {
                var d = this.DeviceCollection[i];
                d.Relationship = d.Relationship.Remove(DiscoveryRelationshipFlags.Default);
            }

            for (var i = this.MyDiscoveredDevices.Count - 1; i >= 0; i--)
            {
                var d = this.MyDiscoveredDevices[i];
                d.Relationship = d.Relationship.Remove(DiscoveryRelationshipFlags.Default);
            }

            for (var i = this.MyFavoriteDevices.Count - 1; i >= 0; i--)
            {
                var d = this.MyFavoriteDevices[i];
                d.Relationship = d.Relationship.Remove(DiscoveryRelationshipFlags.Default);
            }

            for (var i = this.MyManuallyAddedDevices.Count - 1; i >= 0; i--)
            {
                var d = this.MyManuallyAddedDevices[i];
                d.Relationship = d.Relationship.Remove(DiscoveryRelationshipFlags.Default);
            }

            for (var i = this.MyRecentlyUsedDevices.Count - 1; i >= 0; i--)
            {
                var d = this.MyRecentlyUsedDevices[i];
                d.Relationship = d.Relationship.Remove(DiscoveryRelationshipFlags.Default);
            }

            for (var i = this.AllDevices.Count - 1; i >= 0; i--)
            {
                var d = this.AllDevices[i];
                d.Relationship = d.Relationship.Remove(DiscoveryRelationshipFlags.Default);
            }
        }

        /// <summary>
        /// Add flags the device in every collection, makes it DefaultDevice and stores its JSON in
        /// Settings.DefaultDevice. Remove clears the flag everywhere, sets DefaultDevice to null
        /// and stores an empty string. LoadSettings below takes the default from the
        /// IsDefaultDevice flag inside the AllDevices JSON, not from Settings.DefaultDevice.
        /// </summary>
        public void SetAsDefault(IDiscoveredDeviceViewModel device, DiscoveryRelationshipAction action)
        {
            if (action == DiscoveryRelationshipAction.Add)
            {
                this.UpdateDefaultFlagForAllCollections(device, DiscoveryRelationshipAction.Add);
                device.Relationship = device.Relationship.Add(DiscoveryRelationshipFlags.Default);
                this.DefaultDevice = device;
                Settings.Current.DefaultDevice = JsonConvert.SerializeObject(this.DefaultDevice);
            }
            else
            {
                this.UpdateDefaultFlagForAllCollections(device, DiscoveryRelationshipAction.Remove);
                this.DefaultDevice = null;
                Settings.Current.DefaultDevice = String.Empty;
                UpdateDefaultFlagForAllCollections(device, DiscoveryRelationshipAction.Remove);
            }
        }

        /// <summary>
        /// What DiscoverySettingsManager.Deserialize returns. The Favorite and Manual lists are
        /// subsets of All, and LastConnected and DefaultDevice are items taken from All.
        /// </summary>
        private struct DiscoverySettingsMetadata
        {
            public IEnumerable<IDiscoveredDeviceViewModel> All;
            public IEnumerable<IDiscoveredDeviceViewModel> Favorite;
            public IEnumerable<IDiscoveredDeviceViewModel> Manual;
            public IEnumerable<IDiscoveredDeviceViewModel> RememberMeHistory;
            public IDiscoveredDeviceViewModel DefaultDevice;
            public IDiscoveredDeviceViewModel LastConnected;
        }

        /// <summary>
        /// Moves device lists between the Settings store and view model lists as JSON. It holds no
        /// device state of its own between calls.
        /// </summary>
        private static class DiscoverySettingsManager
        {
            private static Stopwatch stopWatch;

            static DiscoverySettingsManager()
            {
                stopWatch = new Stopwatch();
            }

            /// <summary>
            /// Reads the saved devices and the remember-me history, then sorts the saved devices by
            /// their flags. A device can land in both the favorite and the manual list. If several
            /// saved devices carry IsLastConnected or IsDefaultDevice, the later one overwrites the
            /// earlier, so the last match in list order wins. Example: saved [A (default), B
            /// (default, favorite)] gives DefaultDevice B and favorites [B].
            /// </summary>
            public static DiscoverySettingsMetadata Deserialize()
            {
                var all_list = DeserializeCollection(Settings.Current.AllDevices);

                var remember_me_list = DeserializeCollection(Settings.Current.RememberMeHistory);

                var fav_list = new List<IDiscoveredDeviceViewModel>(8);
                var man_list = new List<IDiscoveredDeviceViewModel>(8);
                // The default struct starts with null LastConnected and DefaultDevice, and these
                // stay null when no saved device carries the matching flag.
                var metadata = default(DiscoverySettingsMetadata);
                foreach (var vm in all_list)
                {
                    if (vm.IsFavoriteDevice)
                    {
                        fav_list.Add(vm);
                    }

                    if (vm.IsManualDevice)
                    {
                        man_list.Add(vm);
                    }

                    if (vm.IsLastConnected)
                    {
                        metadata.LastConnected = vm;
                    }

                    if (vm.IsDefaultDevice)
                    {
                        metadata.DefaultDevice = vm;
                    }
                }

                metadata.All = all_list.AsEnumerable();
                metadata.Favorite = fav_list.AsEnumerable();
                metadata.Manual = man_list.AsEnumerable();
                metadata.RememberMeHistory = remember_me_list.AsEnumerable();

                return metadata;
            }

            /// <summary>
            /// A null or empty string gives an empty list. JSON that cannot be parsed is logged and
            /// also gives an empty list, so a corrupt setting loads as "no devices" instead of
            /// throwing. Every item that parses gets Locator.Current.Discovery as its Parent.
            /// </summary>
            private static List<IDiscoveredDeviceViewModel> DeserializeCollection(string json)
            {
                List<DiscoveredDeviceViewModel> list = null;
                if (String.IsNullOrEmpty(json))
                {
                    return  new List<IDiscoveredDeviceViewModel>(0);
                }

                try
                {

                    list = JsonConvert.DeserializeObject<List<DiscoveredDeviceViewModel>>(json);

                }
                catch (Exception ex)
                {
                    CrossUtility.Current.DebugLogger.Error(ex);
                }


                if (list != null)
                {
                    list.ForEach(i => i.Parent = Locator.Current.Discovery);
                }
                else
                {
                    list = new List<DiscoveredDeviceViewModel>(0);
                }

                // Copies the items into a new list typed by the interface, because a List of the
                // concrete type cannot be returned as a List of the interface.
                return new List<IDiscoveredDeviceViewModel>(list);
            }

            /// <summary>
            /// Writes all saved devices and, when given, the remember-me history, each inside its
            /// own try block, so if one fails to serialize, the other is still written. When
            /// rememberMeHistory is null, the stored history is left as it was.
            /// </summary>
            public static void Serialize(List<IDiscoveredDeviceViewModel> all, List<IDiscoveredDeviceViewModel> rememberMeHistory = null)
            {
                try
                {
                    Settings.Current.AllDevices = Newtonsoft.Json.JsonConvert.SerializeObject(all);
                }
                catch (Exception ex)
                {
                    CrossUtility.Current.DebugLogger.Error(ex);
                }

                if (rememberMeHistory != null)
                {
                    try
                    {
                        Settings.Current.RememberMeHistory = Newtonsoft.Json.JsonConvert.SerializeObject(rememberMeHistory);
                    }
                    catch (Exception ex)
                    {
                        CrossUtility.Current.DebugLogger.Error(ex);
                    }

                }
            }
        }

        /// <summary>
        /// Replaces the recent, All, favorite, manual and remember-me groups, the master list and
        /// DefaultDevice with what settings hold. When the recent or favorite counts differ from
        /// the loaded ones, every loaded device is first marked unable to connect, until discovery
        /// sees it again. Example: at startup the recent group is empty (0) while a last-connected
        /// device was saved (1), so the condition is true and all loaded devices start with
        /// CanConnect false.
        /// </summary>
        public void LoadSettings()
        {
            var metadata = DiscoverySettingsManager.Deserialize();

            var recent = metadata.LastConnected == null ? 
                new List<IDiscoveredDeviceViewModel>(0) : 
                    new List<IDiscoveredDeviceViewModel> { metadata.LastConnected };
                var cond = this.MyRecentlyUsedDevices?.Count != recent.Count
                                || this.MyFavoriteDevices.Count != metadata.Favorite.ToList().Count;

            if (cond)
            {
                // basically reset all items affected by the "Last Connected Device"
                if (metadata.LastConnected != null)
                {
                    // LastConnected is also one of the items in All, so the ForEach below would
                    // set this same flag again.
                    metadata.LastConnected.CanConnect = false;
                }

                metadata.All.ToList().ForEach(d => d.CanConnect = false);
                metadata.Favorite.ToList().ForEach(d => d.CanConnect = false);
                metadata.Manual.ToList().ForEach(d => d.CanConnect = false);
            }

            this.MyRecentlyUsedDevices.ReplaceRange(recent);
            this.AllDevices.ReplaceRange(metadata.All);
            this.MyFavoriteDevices.ReplaceRange(metadata.Favorite);
            this.MyManuallyAddedDevices.ReplaceRange(metadata.Manual);

            // The master list becomes a new List made from the saved devices, so any
            // discovered-only devices it held before are dropped.
            this.DeviceCollection = new List<IDiscoveredDeviceViewModel>(metadata.All);
            this.DefaultDevice = metadata.DefaultDevice;
            this.RememberMeHistory.ReplaceRange(metadata.RememberMeHistory);
        }


        /// <summary>
        /// Merges the favorite, manual, recent and default devices by MAC, keeping the first view
        /// model found in that order, and writes them together with the remember-me history.
        /// Devices that are only discovered are not saved. Example: favorite F and recent R with
        /// the same MAC save F, and R is skipped.
        /// </summary>
        public void SaveSettings()
        {
            var dictMerge = new Dictionary<string, IDiscoveredDeviceViewModel>();
            var list = new List<IList<IDiscoveredDeviceViewModel>>
            {
                MyFavoriteDevices,
                MyManuallyAddedDevices,
                MyRecentlyUsedDevices
            };

            // all collections are merged except "Discovered (device/s)"
            var dev = new List<IDiscoveredDeviceViewModel>()
            {
                this.DefaultDevice
            };

            list.Add(dev);

            foreach (var collection in list)
            {
                foreach (var vm in collection)
                {
                    // The null check covers a null DefaultDevice, which is always put into the
                    // merge list, even when no default is set.
                    if (vm != null)
                    {
                        var key = vm.Model.MacAddress;
                        if (!dictMerge.ContainsKey(key))
                        {
                            dictMerge.Add(key, vm);
                        }
                    }
                }
            }

            DiscoverySettingsManager.Serialize(dictMerge.Values.ToList(), this.RememberMeHistory.ToList());

        }

        /// <summary>
        /// Adds the device to the master list only if its MAC is not already there, and returns
        /// true when it did. A null device throws ArgumentNullException through CheckNull.
        /// </summary>
        private bool Add(IDiscoveredDeviceViewModel device)
        {
            this.CheckNull(device);

            bool found = false;
            lock (this.DeviceCollection)
            {
                var mac = device.Model.MacAddress;
                found = this.DeviceCollection.Exists(mac);
                if (!found)
                {
                    CrossUtility.Current.ExecuteOnCallingThread(() =>
                    {
                        this.DeviceCollection.Add(device);
                    });
                }
            }

            return !found;
        }

        /// <summary>
        /// The key picks the group, and each key brings its own flag work before the device is
        /// stored. Whatever the key, the device is added to the master list if its MAC is new, and
        /// then, on the UI thread, to the chosen group if its MAC is new there. A key that matches
        /// none of the four literals still adds to the master list, but adds to no group and skips
        /// the UI refresh and sorting.
        /// </summary>
        public void Add(string key, IDiscoveredDeviceViewModel device)
        {
            CheckNull(device);

            IDiscoveredDeviceViewModel rememberMeVM = null;

            ObservableGroup<string, IDiscoveredDeviceViewModel> group = null;
            // string.Compare with two arguments is case-sensitive, so "discovered" would not match
            // this branch.
            if (string.Compare(key, "Discovered") == 0)
            {
                device.Relationship = device.Relationship.Add(DiscoveryRelationshipFlags.Discovered);
                // A discovered device that is also a favorite gets the Favorite flag, and the
                // stored favorite copy gets the flag too and is marked connectable.
                if (this.MyFavoriteDevices.Exists(device.Model.MacAddress))
                {
                    device.Relationship = device.Relationship.Add(DiscoveryRelationshipFlags.Favorite);
                    var found = this.MyFavoriteDevices.FindMatch(device.Model.MacAddress);
                    if (found != null)
                    {
                        found.Relationship = found.Relationship.Add(DiscoveryRelationshipFlags.Favorite);
                        found.CanConnect = true;
                    }
                }

                // If the user saved credentials for this MAC, the new discovered instance takes
                // the Credentials of the remember-me entry.
                if (RememberMeHistory.Exists(device.Model.MacAddress))
                {

                    rememberMeVM = RememberMeHistory.FindMatch(device.Model.MacAddress);
                    if (rememberMeVM != null)
                    {
                        device.Credentials = rememberMeVM.Credentials;
                    }

                }

                if (MyRecentlyUsedDevices.Exists(device.Model.MacAddress))
                {
                    device.Relationship = device.Relationship.Add(DiscoveryRelationshipFlags.LastConnected);
                    var found = this.MyRecentlyUsedDevices.FindMatch(device.Model.MacAddress);
                    if (found != null)
                    {
                        found.CanConnect = true;
                        // The existing recent entry stays the same object, but it takes the
                        // freshly discovered Model and, when there is one, the remembered
                        // credentials.
                        found.Model = device.Model;

                        if (rememberMeVM != null)
                        {
                            if (found.Model.MacAddress == rememberMeVM.Model.MacAddress)
                            {
                                found.Credentials = rememberMeVM.Credentials;
                            }
                        }
                    }
                }

                // Looks up the default device's MAC in the discovered group as it stands before
                // this device is added, since the group add only happens later, on the UI thread.
                // A match gets the default's credentials and goes through SetAsDefault, which also
                // writes Settings.DefaultDevice again.
                if (this.DefaultDevice != null)
                {
                    var found = this.MyDiscoveredDevices.FindMatch(this.DefaultDevice.Model.MacAddress);
                    if (found != null)
                    {
                        if (this.DefaultDevice.Model.MacAddress == found.Model.MacAddress)
                        {
                            found.Credentials = this.DefaultDevice.Credentials;
                        }

                        this.SetAsDefault(found, DiscoveryRelationshipAction.Add);
                    }
                }

                group = MyDiscoveredDevices;
            }
            else if (string.Compare(key, "Favorites") == 0)
            {
                device.Relationship = device.Relationship.Add(DiscoveryRelationshipFlags.Favorite);
                group = MyFavoriteDevices;
                // Also puts the Favorite flag on the items with this MAC in the discovered, All,
                // favorite, manual and recent groups.
                this.SyncFavorites(device, DiscoveryRelationshipAction.Add);
            }
            else if (string.Compare(key, "ManuallyAdded") == 0)
            {
                device.Relationship = device.Relationship.Add(DiscoveryRelationshipFlags.Manual);
                group = MyManuallyAddedDevices;
            }
            else if (string.Compare(key, "Last Connected Device") == 0)
            {
                SetAsLastConnected(device);
                group = MyRecentlyUsedDevices;
                // After this the recent group holds only this device, and AddGroup makes sure the
                // group is shown at the top.
                group.ReplaceRange(new List<IDiscoveredDeviceViewModel> { device }.AsEnumerable());

                AddGroup("Last Connected Device");
            }

            Add(device);

            if (group != null)
            {
                try
                {
                    // Adding to the group, refreshing All and sorting all run on the UI thread,
                    // because these groups are bound to the UI. The outer try only catches
                    // failures raised while scheduling or running the callback.
                    CrossUtility.Current.ExecuteOnUIThread(() =>
                    {
                        lock (group)
                        {
                            try
                            {
                                // Skips the add if the MAC is already in the group. For "Last
                                // Connected Device" this is always the case, because ReplaceRange
                                // has just placed the device there.
                                if (!group.Exists(device.Model.MacAddress))
                                {
                                    group.Add(device);
                                }
                            }
                            catch (Exception ex)
                            {
                                CrossUtility.Current.DebugLogger.Error(ex);
                            }
                        }

                        this.UpdateAllFilterUI();
                        // The sort returns a Task that is not awaited here. Its ReplaceCollections
                        // call runs before its first await, so the groups are already sorted when
                        // this line returns.
                        this.ExecuteSortWithDirection();
                    });
                }
                catch (Exception ex)
                {
                    CrossUtility.Current.DebugLogger.Error(ex);
                }
            }
        }
        
        /// <summary>
        /// Takes a timed-out device out of the discovered group but keeps stored entries: the
        /// recent, favorite and manual copies are only marked unable to connect. A manual device
        /// stops there. Any other device also leaves All and the master list, unless it is a
        /// favorite, last connected or the default. The finally block refreshes the empty-state
        /// view, even on the early return.
        /// </summary>
        private void RemoveWhenTimeout(IDiscoveredDeviceViewModel device)
        {
            try
            {
                this.Clear(device, this.MyDiscoveredDevices);

                // pertaining to  19648: All stored credentials and settings should remain upon device timeout
                var found = this.MyRecentlyUsedDevices.FindMatch(device.Model.MacAddress);
                if (found != null)
                {
                    found.CanConnect = false;
                }

                found = this.MyFavoriteDevices.FindMatch(device.Model.MacAddress);
                if (found != null)
                {
                    found.CanConnect = false;
                }

                found = this.MyManuallyAddedDevices.FindMatch(device.Model.MacAddress);
                if (found != null)
                {
                    found.CanConnect = false;
                    return;
                }

                // Example: a device that was only discovered, with none of the three flags, is
                // removed from All and the master list. A favorite stays in both and only shows as
                // not connectable.
                if (!device.IsFavoriteDevice && !device.IsLastConnected && !device.IsDefaultDevice)
                {
                    this.Clear(device, this.AllDevices);
                    this.Clear(device, this.DeviceCollection);
                }

            }
            catch (Exception ex)
            {
                CrossUtility.Current.DebugLogger.Error(ex);
            }
            finally
            {
                this.NoDevicesDetected.Invalidate();
            }
        }

        /// <summary>
        /// A null device throws ArgumentNullException. When discoveryTimeout is true, the soft
        /// removal above is used instead. Otherwise every entry with this MAC is dropped from the
        /// master, All, manual, favorite and recent collections, and the recent group is hidden if
        /// that leaves it empty. The discovered group and the remember-me history are left alone.
        /// </summary>
        public void Remove(IDiscoveredDeviceViewModel device, bool discoveryTimeout = false)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device cannot be null");
            }

            if (discoveryTimeout)
            {
                this.RemoveWhenTimeout(device);
                return;
            }

            try
            {
                this.Clear(device, this.DeviceCollection);
                this.Clear(device, this.AllDevices);
                this.Clear(device, this.MyManuallyAddedDevices);
                this.Clear(device, this.MyFavoriteDevices);
                this.Clear(device, this.MyRecentlyUsedDevices, "Last Connected Device");
                this.UpdateAllFilterUI();
            }
            catch (Exception ex)
            {
                CrossUtility.Current.DebugLogger.Error(ex);
            }
        }

        /// <summary>
        /// Rebuilds All from the master list on the UI thread. When the last-connected device is in
        /// the master list, it is left out of All, because it has its own group at the top, and it
        /// takes remembered credentials if the history has any. When there is a last-connected
        /// device that is not in the master list, All is left as it is. With no last-connected
        /// device, All mirrors the master list.
        /// </summary>
        private void UpdateAllFilterUI()
        {
            CrossUtility.Current.ExecuteOnUIThread(() =>
            {
                var last = this.MyRecentlyUsedDevices.FirstOrDefault();
                if (last != null)
                {
                    var find = this.DeviceCollection.FindMatch(last.Model.MacAddress);
                    if (find != null)
                    {
                        var credentialsFromRememberMeHistory = this.RememberMeHistory.FindMatch(last.Model.MacAddress);
                        if (credentialsFromRememberMeHistory != null)
                        {
                            last.Credentials = credentialsFromRememberMeHistory.Credentials;
                        }

                        // The filter is lazy and is evaluated inside ReplaceRange. Example: master
                        // [A, B, L] with last connected L gives All [A, B].
                        var backup = this.DeviceCollection.Where(d => d.Model.MacAddress != find.Model.MacAddress);
                        this.AllDevices.ReplaceRange(backup);
                        this.AddGroup("Last Connected Device");
                    }

                }
                else
                {
                    this.AllDevices.ReplaceRange(this.DeviceCollection);
                }

                this.NoDevicesDetected.Invalidate();
            });
        }

        /// <summary>
        /// Searches the master list only. A null or empty MAC throws ArgumentNullException.
        /// </summary>
        public IDiscoveredDeviceViewModel FindMatch(string macAddress)
        {
            if (String.IsNullOrEmpty(macAddress))
            {
                throw new ArgumentNullException("macAddress is null");
            }
            return this.DeviceCollection.FindMatch(macAddress);
        }

        /// <summary>
        /// True if the device's MAC is in the master list, the favorites or the manual group. All
        /// three lookups run before Any, because the list initializer calls each of them.
        /// </summary>
        public bool Exists(IDiscoveredDeviceViewModel device)
        {
            return new List<bool>(3)
            {
                this.DeviceCollection.Exists(device?.Model?.MacAddress),
                this.MyFavoriteDevices.Exists(device?.Model?.MacAddress),
                this.MyManuallyAddedDevices.Exists(device?.Model?.MacAddress)
            }.Any(b => b);
        }

        /// <summary>
        /// Same three collections as above, but matched by IP address, host name and an optional
        /// MAC, as the Exists extension decides.
        /// </summary>
        public bool Exists(string ip, string hostName, string macAddress = "")
        {
            return new List<bool>(3)
            {
                this.DeviceCollection.Exists(ip, hostName, macAddress),
                this.MyFavoriteDevices.Exists(ip, hostName, macAddress),
                this.MyManuallyAddedDevices.Exists(ip, hostName, macAddress)
            }.Any(b => b);
        }

        /// <summary>
        /// Gets/sets the current text to be filtered against the device collection.
        /// </summary>
        public string SearchFilterText
        {
            get { return this._searchFilterText; }

            set
            {

                // The search runs only when the text actually changes. ExecuteSearch returns a
                // Task that the setter does not wait for.
                if (this._searchFilterText != value)
                {
                    this._searchFilterText = value;
                    this.RaisePropertyChanged(() => SearchFilterText);
                    this.ExecuteSearch();
                }

            }
        }

        public string DiscoveryFilterIcon
        {
            get { return this._discoFilterIcon; }
            // Set only by the two sort methods.
            private set
            {
                this._discoFilterIcon = value;
                this.RaisePropertyChanged(() => DiscoveryFilterIcon);
            }
        }


        public bool RememberMeHistoryNotEmpty
        {
            // Each read raises ShouldRememberChanged before returning whether the history has any
            // entries, so every binding refresh of this property also notifies those listeners.
            get
            {
                this.ShouldRememberChanged?.Invoke(this, null);
                return RememberMeHistory.Count > 0;
            }
        }

        public IDiscoveredDeviceViewModel DefaultDevice
        {
            get
            {
                return this._defaultDevice;
            }
            // Only stores the value and raises PropertyChanged. It does not touch Default flags or
            // Settings; SetAsDefault does those.
            set
            {
                this._defaultDevice = value;
                this.RaisePropertyChanged(() => this.DefaultDevice);
            }
        }

        /// <summary>
        /// Gets the command to begin Discovery [Starts the service if it is currently stopped.]
        /// </summary>
        public ICommand StartCommand
        {
            get
            {
                // Created on first access and then reused. It starts the discovery service, and
                // once that finishes it runs the same refresh as RefreshCommand.
                return _startCommand ?? (_startCommand = new RelayCommand(async () =>
                {
                    await this.Discovery.StartAsync();
                    await this.ExecuteRefreshCommandAsync();
                }, false));
            }
        }

        /// <summary>
        /// Gets the command to end Discovery.
        /// </summary>
        public ICommand StopCommand
        {
            get
            {
                // The command calls StopAsync and returns; it does not wait for the stop to
                // complete.
                return _stopCommand ?? (_stopCommand = new RelayCommand(() =>
                {
                    this.Discovery.StopAsync();
                }, false));
            }
        }

        /// <summary>
        /// Gets the sort before the direction command.
        /// </summary>
        public ICommand SortCommand
        {
            get
            {
                // lazily initialize the command only once via the first null check
                return _sortCommand ?? (_sortCommand = new RelayCommand(async () =>
                {
                    await this.ExecuteSort();
                }, false));
            }
        }

        /// <summary>
        /// Gets the sort before the direction command.
        /// </summary>
        public ICommand SortCommandWithDirection
        {
            get
            {
                // lazily initialize the command only once via the first null check
                return _sortCommandWithDirection ?? (_sortCommandWithDirection = new RelayCommand(async () =>
                {
                    await this.ExecuteSortWithDirection();
                }, false));
            }
        }

        /// <summary>
        /// These three are assigned once, in the private constructor.
        /// </summary>
        public ICommand AddSingleDeviceToRememberMeHistoryCommand { get; private set; }
        public ICommand RemoveSingleDeviceFromRememberMeHistoryCommand { get; private set; }
        public ICommand RemoveAllDevicesFromRememberMeHistoryCommand { get; private set; }
        /// <summary>
        /// Gets the refresh command.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand = new RelayCommand(async () =>
                {
                    await this.ExecuteRefreshCommandAsync();
                }, false));
            }
        }

        /// <summary>
        /// Each setter raises PropertyChanged on every assignment. When SelectedSortItem or
        /// SelectedSortItemAndDirection is null, the sort defaults it to the first entry of the
        /// matching list.
        /// </summary>
        public IViewModelBase SelectedSortItem { get { return this._selectedSortItem; } set { this._selectedSortItem = value; this.RaisePropertyChanged(() => this.SelectedSortItem); } }
        public IViewModelBase SelectedSortItemAndDirection { get { return this._selectedSortItemAndDirection; } set { this._selectedSortItemAndDirection = value; this.RaisePropertyChanged(() => this.SelectedSortItemAndDirection); } }
        public SortDirection SelectedSortDirection { get { return this._selectedSortDireciton; } set { this._selectedSortDireciton = value; this.RaisePropertyChanged(() => this.SelectedSortDirection); } }
        /// <summary>
        /// Each read creates new instances. The sorts match the selection by its Title string, so
        /// these titles must stay exactly the same as the case labels in ExecuteSort and
        /// ExecuteSortWithDirection.
        /// </summary>
        public IEnumerable<IViewModelBase> SortItems { get { return new List<IViewModelBase>() { new DiscoverySortItem("Hostname"), new DiscoverySortItem("IP Address"), new DiscoverySortItem("Number of Users Connected") }; } }
        public IEnumerable<IViewModelBase> SortItemsAndDirection { get { return new List<IViewModelBase>() { new DiscoverySortItem("Hostname (A-Z)"), new DiscoverySortItem("Hostname (Z-A)"), new DiscoverySortItem("IP Address (Low-High)"), new DiscoverySortItem("IP Address (High-Low)"), new DiscoverySortItem("User Count (Low-High)"), new DiscoverySortItem("User Count (High-Low)") }; } }

        /// <summary>
        /// Unlike the static manager's version, this one sets each item's Parent to this view
        /// model, and it has no guard for empty input or a parse failure.
        /// </summary>
        private List<DiscoveredDeviceViewModel> DeserializeCollection(string json)
        {
            var list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<DiscoveredDeviceViewModel>>(json);
            list.ForEach(i => i.Parent = this);
            return list;
        }

        /// <summary>
        /// A null device throws ArgumentNullException. Otherwise the Favorite flag is removed from
        /// the device and from its All and recent copies, and its favorite entry is removed. A
        /// device that cannot connect and is neither last connected nor manual is then removed as a
        /// timed-out device; in every other case only the empty-state view is refreshed.
        /// </summary>
        public void ClearFavorite(IDiscoveredDeviceViewModel device)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device is null");
            }

            string mac = device.Model.MacAddress;

            device.Relationship = device.Relationship.Remove(DiscoveryRelationshipFlags.Favorite);
            lock (this.MyFavoriteDevices)
            {
                // Scans from the end, removes the first entry whose MAC matches exactly and stops.
                // Entries with a null Model are skipped.
                for (var i = this.MyFavoriteDevices.Count - 1; i >= 0; i--)
                {
                    var fev = this.MyFavoriteDevices[i];
                    if (fev.Model != null)
                    {
                        try
                        {
                            if (String.Compare(fev.Model.MacAddress, mac) == 0)
                            {
                                this.MyFavoriteDevices.RemoveAt(i);
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            CrossUtility.Current.DebugLogger.Error(ex);
                        }
                    }
                }
            }

            lock (this.AllDevices)
            {
                var found = this.AllDevices.FindMatch(mac);
                if (found != null)
                {
                    found.Relationship = found.Relationship.Remove(DiscoveryRelationshipFlags.Favorite);
                }
            }

            lock (this.MyRecentlyUsedDevices)
            {
                var found = this.MyRecentlyUsedDevices.FindMatch(mac);
                if (found != null)
                {
                    found.Relationship = found.Relationship.Remove(DiscoveryRelationshipFlags.Favorite);
                }
            }

            if (!device.CanConnect)
            {
                var recent = this.MyRecentlyUsedDevices.FindMatch(mac);
                // The manual check uses the device's own flags, not the manual group. Remove with
                // true also refreshes NoDevicesDetected, which is why this path returns early.
                if (recent == null && !device.Relationship.Has(DiscoveryRelationshipFlags.Manual))
                {
                    this.Remove(device, true);
                    return;
                }
            }

            this.NoDevicesDetected.Invalidate();
        }

        /// <summary>
        /// Removes every entry whose MAC equals the device's MAC, compared exactly and
        /// case-sensitively. The matches are copied to a list first, so the collection is not
        /// changed while it is being enumerated. A null device or collection does nothing. A
        /// non-blank key also hides the group with that key if it is now empty.
        /// </summary>
        private void Clear(IDiscoveredDeviceViewModel device, IList<IDiscoveredDeviceViewModel> collection, string key = "")
        {
            if (collection != null && device != null)
            {
                lock (collection)
                {
                    var l = collection.Where(d => d.Model.MacAddress == device.Model.MacAddress).ToList();
                    foreach (var item in l)
                    {
                        CrossUtility.Current.ExecuteOnCallingThread(() =>
                        {
                            collection.Remove(item);
                        });
                    }
                }

                if (!String.IsNullOrWhiteSpace(key))
                {
                    this.RemoveGroupIfEmpty(key);
                }
            }
        }

        /// <summary>
        /// Only these two keys are recognised. The All group is appended at the end, and the
        /// last-connected group is inserted at the front. A group that is already shown is not
        /// added again.
        /// </summary>
        private void AddGroup(string key)
        {
            if (string.Compare(key, "All ShareLink Pro Devices") == 0)
            {
                if (!HasGroup(key))
                {
                    this.DevicesGrouped.Add(this.AllDevices);
                }
            }
            else if (string.Compare(key, "Last Connected Device") == 0)
            {
                if (!HasGroup(key))
                {
                    this.DevicesGrouped.Insert(0, this.MyRecentlyUsedDevices);
                }
            }
        }

        /// <summary>
        /// Detaches the group with this key, scanning from the end and stopping at the first match.
        /// With clear set, the group is emptied before it is detached. It is the same property
        /// object, so adding it again later shows it empty.
        /// </summary>
        private void RemoveGroup(string key, bool clear = false)
        {
            if (String.IsNullOrEmpty(key))
            {
                return;
            }

            if (this.DevicesGrouped == null)
            {
                return;
            }

            lock (this.DevicesGrouped)
            {
                for (var i = this.DevicesGrouped.Count - 1; i >= 0; i--)
                {
                    var g = this.DevicesGrouped[i];
                    if (String.Compare(g.Key, key) == 0)
                    {
                        if (clear)
                        {
                            g.ReplaceRange(new List<IDiscoveredDeviceViewModel>(0).AsEnumerable());
                        }
                        this.DevicesGrouped.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Like RemoveGroup, but the group is detached only when it holds no items. Its contents
        /// are never changed.
        /// </summary>
        private void RemoveGroupIfEmpty(string key)
        {
            if (String.IsNullOrEmpty(key))
            {
                return;
            }

            if (this.DevicesGrouped == null)
            {
                return;
            }

            lock (this.DevicesGrouped)
            {
                for (var i = this.DevicesGrouped.Count - 1; i >= 0; i--)
                {
                    var g = this.DevicesGrouped[i];
                    if (String.Compare(g.Key, key) == 0)
                    {
                        if (g.Count() == 0)
                        {
                            this.DevicesGrouped.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds or removes the Favorite flag on the first item with the device's MAC in the
        /// discovered, All, favorite, manual and recent groups. The master list is not touched. The
        /// returns in the last block end the method just as falling through would.
        /// </summary>
        private void SyncFavorites(IDiscoveredDeviceViewModel device, DiscoveryRelationshipAction action)
        {
            var matched = MyDiscoveredDevices.Where(d => String.Compare(d.Model.MacAddress, device.Model.MacAddress) == 0).FirstOrDefault();

            if (matched != null)
            { 
                if (action == DiscoveryRelationshipAction.Add)
                {
                    matched.Relationship = matched.Relationship.Add(DiscoveryRelationshipFlags.Favorite);
                }
                else if (action == DiscoveryRelationshipAction.Remove)
                {
                    matched.Relationship = matched.Relationship.Remove(DiscoveryRelationshipFlags.Favorite);
                }
            }

            matched = AllDevices.Where(d => String.Compare(d.Model.MacAddress, device.Model.MacAddress) == 0).FirstOrDefault();

            if (matched != null)
            {
                if (action == DiscoveryRelationshipAction.Add)
                {
                    matched.Relationship = matched.Relationship.Add(DiscoveryRelationshipFlags.Favorite);
                }
                else if (action == DiscoveryRelationshipAction.Remove)
                {
                    matched.Relationship = matched.Relationship.Remove(DiscoveryRelationshipFlags.Favorite);
                }
            }

            matched = MyFavoriteDevices.Where(d => String.Compare(d.Model.MacAddress, device.Model.MacAddress) == 0).FirstOrDefault();

            if (matched != null)
            {
                if (action == DiscoveryRelationshipAction.Add)
                {
                    matched.Relationship = matched.Relationship.Add(DiscoveryRelationshipFlags.Favorite);
                }
                else if (action == DiscoveryRelationshipAction.Remove)
                {
                    matched.Relationship = matched.Relationship.Remove(DiscoveryRelationshipFlags.Favorite);
                }
            }

            matched = MyManuallyAddedDevices.Where(d => String.Compare(d.Model.MacAddress, device.Model.MacAddress) == 0).FirstOrDefault();

            if (matched != null)
            {
                if (action == DiscoveryRelationshipAction.Add)
                {
                    matched.Relationship = matched.Relationship.Add(DiscoveryRelationshipFlags.Favorite);
                }
                else if (action == DiscoveryRelationshipAction.Remove)
                {
                    matched.Relationship = matched.Relationship.Remove(DiscoveryRelationshipFlags.Favorite);
                }
            }

            matched = MyRecentlyUsedDevices.Where(d => String.Compare(d.Model.MacAddress, device.Model.MacAddress) == 0).FirstOrDefault();
            if (matched != null)
            {
                if (action == DiscoveryRelationshipAction.Add)
                {
                    matched.Relationship = matched.Relationship.Add(DiscoveryRelationshipFlags.Favorite);
                    return;
                }
                else if (action == DiscoveryRelationshipAction.Remove)
                {
                    matched.Relationship = matched.Relationship.Remove(DiscoveryRelationshipFlags.Favorite);
                    return;
                }
            }
        }

        /// <summary>
        /// True when some favorite's MAC equals the device's MAC, using a case-sensitive compare.
        /// </summary>
        private bool IsDeviceFavorited(IDiscoveredDeviceViewModel device)
        {
            var found = MyFavoriteDevices.Where(d => String.Compare(d.Model.MacAddress, device.Model.MacAddress) == 0).FirstOrDefault();
            if (found != null)
            {
                return true;
            }

            return false;
        }

        private void CheckNull(IDiscoveredDeviceViewModel device)
        {
            if (device == null)
            {
                throw new ArgumentNullException("'device' is null!");
            }
        }

        /// <summary>
        /// Compares group keys case-sensitively. A null DevicesGrouped counts as having no group.
        /// </summary>
        private bool HasGroup(string key)
        {
            if (this.DevicesGrouped == null)
            {
                return false;
            }

            return this.DevicesGrouped.Any(g => String.Compare(g.Key, key) == 0);
        }

        /// <summary>
        /// Sorts All, the favorites, the manual group and the master list by one field. A null
        /// selection becomes "Hostname". Ascending order shows the "_desc" icon and descending
        /// order the plain icon, which is the reverse of ExecuteSortWithDirection. The new lists
        /// replace the old ones on the UI thread, and Task.Delay(1) then yields to the caller.
        /// </summary>
        private async Task ExecuteSort()
        {
            if (SelectedSortItem == null)
            {
                this.SelectedSortItem = this.SortItems.FirstOrDefault();
            }

            IEnumerable<IDiscoveredDeviceViewModel> all_list = null;
            IEnumerable<IDiscoveredDeviceViewModel> fav_list = null;
            IEnumerable<IDiscoveredDeviceViewModel> man_list = null;
            IEnumerable<IDiscoveredDeviceViewModel> devCollection = null;

            if (this.SelectedSortDirection == SortDirection.Ascending)
            {
                this.DiscoveryFilterIcon = "icn_toolbar_sort_desc.png";
                switch (this.SelectedSortItem.Title)
                {
                    case "Hostname":
                        this.SortByHostnameAscending(out all_list, out fav_list, out man_list, out devCollection);
                        break;
                    case "IP Address":
                        this.SortByIpAddressAscending(out all_list, out fav_list, out man_list, out devCollection);
                        break;
                    case "Number of Users Connected":
                        this.SortByNumberOfUsersConnectedAscending(out all_list, out fav_list, out man_list, out devCollection);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                this.DiscoveryFilterIcon = "icn_toolbar_sort.png";
                switch (this.SelectedSortItem.Title)
                {
                    case "Hostname":
                        this.SortByHostnameDescending(out all_list, out fav_list, out man_list, out devCollection);
                        break;
                    case "IP Address":
                        this.SortByIpAddressDescending(out all_list, out fav_list, out man_list, out devCollection);
                        break;
                    case "Number of Users Connected":
                        this.SortByNumberOfUsersConnectedDescending(out all_list, out fav_list, out man_list, out devCollection);
                        break;
                    default:
                        break;
                }
            }
            CrossUtility.Current.ExecuteOnUIThread(() =>
            {
                this.ReplaceCollections(all_list, fav_list, man_list, devCollection);
            });

            await Task.Delay(1);
        }

        /// <summary>
        /// Each title picks both the order and the icon: "A-Z" and "Low-High" show the plain icon,
        /// while "Z-A" and "High-Low" show "_desc". A null selection becomes "Hostname (A-Z)". The
        /// results replace the collections on the calling thread, with no UI-thread dispatch, so
        /// callers that are not on the UI thread should dispatch first, as Add does.
        /// </summary>
        private async Task ExecuteSortWithDirection()
        {
            if (this.SelectedSortItemAndDirection == null)
            {
                this.SelectedSortItemAndDirection = this.SortItemsAndDirection.FirstOrDefault();
            }

            IEnumerable<IDiscoveredDeviceViewModel> all_list = null;
            IEnumerable<IDiscoveredDeviceViewModel> fav_list = null;
            IEnumerable<IDiscoveredDeviceViewModel> man_list = null;
            IEnumerable<IDiscoveredDeviceViewModel> devCollection = null;

            switch (this.SelectedSortItemAndDirection.Title)
            {
                case "Hostname (A-Z)":
                    this.DiscoveryFilterIcon = "icn_toolbar_sort.png";
                    this.SortByHostnameAscending(out all_list, out fav_list, out man_list, out devCollection);
                    break;

                case "Hostname (Z-A)":
                    this.DiscoveryFilterIcon = "icn_toolbar_sort_desc.png";
                    this.SortByHostnameDescending(out all_list, out fav_list, out man_list, out devCollection);
                    break;

                case "IP Address (Low-High)":
                    this.DiscoveryFilterIcon = "icn_toolbar_sort.png";
                    this.SortByIpAddressAscending(out all_list, out fav_list, out man_list, out devCollection);
                    break;

                case "IP Address (High-Low)":
                    this.DiscoveryFilterIcon = "icn_toolbar_sort_desc.png";
                    this.SortByIpAddressDescending(out all_list, out fav_list, out man_list, out devCollection);
                    break;

                case "User Count (Low-High)":
                    this.DiscoveryFilterIcon = "icn_toolbar_sort.png";
                    this.SortByNumberOfUsersConnectedAscending(out all_list, out fav_list, out man_list, out devCollection);
                    break;

                case "User Count (High-Low)":
                    this.DiscoveryFilterIcon = "icn_toolbar_sort_desc.png";
                    this.SortByNumberOfUsersConnectedDescending(out all_list, out fav_list, out man_list, out devCollection);
                    break;

                default:
                    break;
            }
            this.ReplaceCollections(all_list, fav_list, man_list, devCollection);
            await Task.Delay(1);
        }

        /// <summary>
        /// Each sort helper takes ToList snapshots of the four collections, so the results do not
        /// change while ReplaceCollections writes them back. The recent and discovered groups are
        /// never sorted by these helpers.
        /// </summary>
        private void SortByHostnameAscending(out IEnumerable<IDiscoveredDeviceViewModel> all_list, out IEnumerable<IDiscoveredDeviceViewModel> fav_list, out IEnumerable<IDiscoveredDeviceViewModel> man_list, out IEnumerable<IDiscoveredDeviceViewModel> devCollection)
        {
            all_list = this.AllDevices.OrderByHostNameAscending().AsEnumerable().ToList();
            fav_list = this.MyFavoriteDevices.OrderByHostNameAscending().AsEnumerable().ToList();
            man_list = this.MyManuallyAddedDevices.OrderByHostNameAscending().AsEnumerable().ToList();
            devCollection = this.DeviceCollection.OrderByHostNameAscending().AsEnumerable().ToList();
        }

        private void SortByHostnameDescending(out IEnumerable<IDiscoveredDeviceViewModel> all_list, out IEnumerable<IDiscoveredDeviceViewModel> fav_list, out IEnumerable<IDiscoveredDeviceViewModel> man_list, out IEnumerable<IDiscoveredDeviceViewModel> devCollection)
        {
            all_list = this.AllDevices.OrderByHostNameDescending().AsEnumerable().ToList();
            fav_list = this.MyFavoriteDevices.OrderByHostNameDescending().AsEnumerable().ToList();
            man_list = this.MyManuallyAddedDevices.OrderByHostNameDescending().AsEnumerable().ToList();
            devCollection = this.DeviceCollection.OrderByHostNameDescending().AsEnumerable().ToList();
        }

        private void SortByIpAddressAscending(out IEnumerable<IDiscoveredDeviceViewModel> all_list, out IEnumerable<IDiscoveredDeviceViewModel> fav_list, out IEnumerable<IDiscoveredDeviceViewModel> man_list, out IEnumerable<IDiscoveredDeviceViewModel> devCollection)
        {
            all_list = this.AllDevices.OrderByIPAddressAscending().AsEnumerable().ToList();
            fav_list = this.MyFavoriteDevices.OrderByIPAddressAscending().AsEnumerable().ToList();
            man_list = this.MyManuallyAddedDevices.OrderByIPAddressAscending().AsEnumerable().ToList();
            devCollection = this.DeviceCollection.OrderByIPAddressAscending().AsEnumerable().ToList();

        }

        private void SortByIpAddressDescending(out IEnumerable<IDiscoveredDeviceViewModel> all_list, out IEnumerable<IDiscoveredDeviceViewModel> fav_list, out IEnumerable<IDiscoveredDeviceViewModel> man_list, out IEnumerable<IDiscoveredDeviceViewModel> devCollection)
        {
            all_list = this.AllDevices.OrderByIPAddressDescending().AsEnumerable().ToList();
            fav_list = this.MyFavoriteDevices.OrderByIPAddressDescending().AsEnumerable().ToList();
            man_list = this.MyManuallyAddedDevices.OrderByIPAddressDescending().AsEnumerable().ToList();
            devCollection = this.DeviceCollection.OrderByIPAddressDescending().AsEnumerable().ToList();
        }

        private void SortByNumberOfUsersConnectedAscending(out IEnumerable<IDiscoveredDeviceViewModel> all_list, out IEnumerable<IDiscoveredDeviceViewModel> fav_list, out IEnumerable<IDiscoveredDeviceViewModel> man_list, out IEnumerable<IDiscoveredDeviceViewModel> devCollection)
        {
            all_list = this.AllDevices.OrderByUserCountAscending().AsEnumerable().ToList();
            fav_list = this.MyFavoriteDevices.OrderByUserCountAscending().AsEnumerable().ToList();
            man_list = this.MyManuallyAddedDevices.OrderByUserCountAscending().AsEnumerable().ToList();
            devCollection = this.DeviceCollection.OrderByUserCountAscending().AsEnumerable().ToList();
        }

        private void SortByNumberOfUsersConnectedDescending(out IEnumerable<IDiscoveredDeviceViewModel> all_list, out IEnumerable<IDiscoveredDeviceViewModel> fav_list, out IEnumerable<IDiscoveredDeviceViewModel> man_list, out IEnumerable<IDiscoveredDeviceViewModel> devCollection)
        {
            all_list = this.AllDevices.OrderByUserCountDescending().AsEnumerable().ToList();
            fav_list = this.MyFavoriteDevices.OrderByUserCountDescending().AsEnumerable().ToList();
            man_list = this.MyManuallyAddedDevices.OrderByUserCountDescending().AsEnumerable().ToList();
            devCollection = this.DeviceCollection.OrderByUserCountDescending().AsEnumerable().ToList();
        }

        /// <summary>
        /// The three observable groups are replaced in place, so bindings stay attached to the same
        /// objects. The master list, by contrast, becomes a new List.
        /// </summary>
        private void ReplaceCollections(IEnumerable<IDiscoveredDeviceViewModel> all_list, IEnumerable<IDiscoveredDeviceViewModel> fav_list, IEnumerable<IDiscoveredDeviceViewModel> man_list, IEnumerable<IDiscoveredDeviceViewModel> devCollection)
        {

            this.AllDevices.ReplaceRange(all_list);
            this.MyFavoriteDevices.ReplaceRange(fav_list);
            this.MyManuallyAddedDevices.ReplaceRange(man_list);
            this.DeviceCollection = new List<IDiscoveredDeviceViewModel>(devCollection);
        }

        private async Task ExecuteSearch()
        {
            IEnumerable<IDiscoveredDeviceViewModel> disco_results = null;
            IEnumerable<IDiscoveredDeviceViewModel> fav_results = null;
            IEnumerable<IDiscoveredDeviceViewModel> man_results = null;

            string search = this.SearchFilterText.ToLower();
            if (String.IsNullOrWhiteSpace(search))
            {
                disco_results = this.DeviceCollection.Where(d => d.Relationship.Has(DiscoveryRelationshipFlags.Discovered)).AsEnumerable();
                fav_results = this.DeviceCollection.Where(d => d.Relationship.Has(DiscoveryRelationshipFlags.Favorite)).AsEnumerable();
                man_results = this.DeviceCollection.Where(d => d.Relationship.Has(DiscoveryRelationshipFlags.Manual)).AsEnumerable();
                await this.ManageDiscoveryGroups(disco_results, fav_results, man_results);
            }
            else
            {
                // The query is lazy. ManageDiscoveryGroups calls Count and ReplaceRange on the
                // result sets, which runs the filter again each time.
                var list = this.DeviceCollection.Where(t => t.Model.IPAddress.ToLower().Contains(search) || t.Model.HostName.ToLower().Contains(search));
                disco_results = list.Where(d => d.Relationship.Has(DiscoveryRelationshipFlags.Discovered));
                fav_results = list.Where(d => d.Relationship.Has(DiscoveryRelationshipFlags.Favorite));
                man_results = list.Where(d => d.Relationship.Has(DiscoveryRelationshipFlags.Manual));
                await this.ManageDiscoveryGroups(disco_results.AsEnumerable(), fav_results.AsEnumerable(), man_results.AsEnumerable());
            }

            // Raised after the groups have been rebuilt, so bindings read DevicesGrouped again.
            this.RaisePropertyChanged(() => this.DevicesGrouped);

        }

        /// <summary>
        /// Hides the empty-state view and sets IsBusy while the unicast list is reset, sending an
        /// empty list first and the full list second, as the timer does. On the first tab it also
        /// rebuilds the discovered devices, logging any error from that. It then refreshes the
        /// empty-state view and clears IsBusy.
        /// </summary>
        private async Task ExecuteRefreshCommandAsync()
        {
            this.NoDevicesDetected.HideView();

            this.IsBusy = true;

            var devices = this.GetDevicesForManualRefresh();

            var list = new List<IUnicastAddress>(devices.Count);
            foreach (var item in devices)
            {
                string ipOrHostname = item.ConnectProperty == ConnectProperty.IPAddress ? item.Model.IPAddress : item.Model.HostName;
                list.Add(new UnicastAddress(item.Model.MacAddress, ipOrHostname));
            }

            // This goes through Locator.Current.DiscoveryService, not the Discovery property that
            // the timer uses.
            await Locator.Current.DiscoveryService.SetUnicastAddresses(new List<IUnicastAddress>(0));

            await Locator.Current.DiscoveryService.SetUnicastAddresses(list);

            try
            {
                if (this.CurrentPosition == 0)
                {
                    await this.RefreshDiscoveredDevices();
                }
            }
            catch (Exception ex)
            {
                CrossUtility.Current.DebugLogger.Error(ex);
            }

            this.NoDevicesDetected.Invalidate();
            this.IsBusy = false;
        }

        /// <summary>
        /// Builds the discovered list from the service's current devices. An existing discovered
        /// view model with the same MAC is reused, which keeps its state, and new ones are created
        /// for the rest; clients from the ELS service are added after them. Combined devices whose
        /// MAC is in none of the master, All, favorite, manual or recent collections are inserted
        /// at the front of the master list.
        /// </summary>
        private async Task RefreshDiscoveredDevices()
        {
            var discoverService_DeviceCollection = Discovery.DeviceCollection.ToList();
            IList<IDiscoveredDeviceViewModel> uniqueDevices = new List<IDiscoveredDeviceViewModel>();
            IList<IDiscoveredDeviceViewModel> devicesFromStateManagement = new List<IDiscoveredDeviceViewModel>();
            var combined = new List<IDiscoveredDeviceViewModel>();
            lock (MyDiscoveredDevices)
            {
                foreach (var model in discoverService_DeviceCollection)
                {
                    // Matches by exact, case-sensitive MAC compare, inside the lock on the
                    // discovered group.
                    var found = MyDiscoveredDevices.Where(x => String.Compare(x.Model.MacAddress, model.MacAddress) == 0).FirstOrDefault();
                    if (found != null)
                    {
                        devicesFromStateManagement.Add(found);
                        continue;
                    }

                    uniqueDevices.Add(CrossUtility.Current.CreateDiscoveredDeviceViewModel(model));
                }
            }

            combined.AddRange(devicesFromStateManagement);
            combined.AddRange(uniqueDevices);

            var elsData = await Locator.Current.ElsService.GetAllClients();
            var elsDevices = Locator.Current.ElsService.FromElsData(elsData);
            combined.AddRange(elsDevices);

            foreach (var vm in combined)
            {
                string macAddress = vm.Model.MacAddress;

                var found = this.DeviceCollection.FindMatch(macAddress);
                if (found != null)
                {
                    continue;
                }

                // All(i => !i) is true only when none of the four collections contains the MAC, so
                // favorites, manual and recent devices are never inserted into the master list a
                // second time here.
                var cond = new List<bool>(4)
                {
                    this.AllDevices.Exists(macAddress),
                    this.MyFavoriteDevices.Exists( macAddress),
                    MyManuallyAddedDevices.Exists(macAddress),
                    MyRecentlyUsedDevices.Exists(macAddress)

                }.All(i => !i);

                if (cond)
                {
                    this.DeviceCollection.Insert(0, vm);
                }
            }


            await Task.Delay(1);

            // Group changes run on the UI thread. After the discovered group is replaced, the code
            // counts how many of its devices are already in All. If some are missing and none is
            // the last-connected device, All is rebuilt. Example: 3 discovered devices, 2 in All,
            // none last connected, so UpdateAllFilterUI runs.
            CrossUtility.Current.ExecuteOnUIThread(() =>
            {

                this.MyDiscoveredDevices.Clear();
                this.MyDiscoveredDevices.ReplaceRange(combined);

                var count = 0;
                var foundLastConnected = false;
                foreach (var vm in this.MyDiscoveredDevices)
                {
                    if (this.AllDevices.Exists(vm.Model.MacAddress))
                    {
                        count++;
                    }    

                    if (MyRecentlyUsedDevices.Exists(vm.Model.MacAddress))
                    {
                        foundLastConnected = true;
                    }
                }

                if (count != this.MyDiscoveredDevices.Count && !foundLastConnected)
                {
                    this.UpdateAllFilterUI();
                }
            });
        }

        /// <summary>
        /// Shows or hides the three groups depending on whether each result set is empty, then
        /// replaces the discovered group's items with the discovered results and refreshes the
        /// empty-state view. Each result set is enumerated several times, so lazy queries passed in
        /// are evaluated again on every use.
        /// </summary>
        private async Task ManageDiscoveryGroups(IEnumerable<IDiscoveredDeviceViewModel> disco_results, IEnumerable<IDiscoveredDeviceViewModel> fav_results, IEnumerable<IDiscoveredDeviceViewModel> man_results)
        {
            if (disco_results.Count() == 0 && this.HasGroup("Discovered"))
            {
                this.RemoveGroup("Discovered");
            }
            else if (disco_results.Count() > 0 && !this.HasGroup("Discovered"))
            {
                this.AddGroup("Discovered");
            }

            if (fav_results.Count() == 0 && this.HasGroup("Favorites"))
            {
                this.RemoveGroup("Favorites");
            }
            else if (fav_results.Count() > 0 && !this.HasGroup("Favorites"))
            {
                this.AddGroup("Favorites");
            }

            if (man_results.Count() == 0 && this.HasGroup("ManuallyAdded"))
            {
                this.RemoveGroup("ManuallyAdded");
            }
            else if (man_results.Count() > 0 && !this.HasGroup("ManuallyAdded"))
            {
                this.AddGroup("ManuallyAdded");
            }

            this.MyDiscoveredDevices.ReplaceRange(disco_results);

            this.NoDevicesDetected.Invalidate();
            await Task.Delay(3);

        }
        #endregion publicProperties
    }
}
