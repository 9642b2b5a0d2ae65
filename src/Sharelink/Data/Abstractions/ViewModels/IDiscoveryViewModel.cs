/*
 * Contract for the device discovery screen. Devices sit in several observable groups keyed by
 * string (manual, favorite, recently used, remember-me history and all), and DevicesGrouped holds
 * a range collection of such groups for a list to bind to. Add takes a string key and a device,
 * Remove takes a device, and Exists and FindMatch look devices up by view model, IP address, host
 * name or MAC address. Start, Stop, Pause, Resume, LoadSettings and SaveSettings control discovery
 * and its stored state, while sorting, search text and filter tabs shape what is shown.
 */
using System.ComponentModel;
using System.Windows.Input;
using Sharelink.Data.Abstractions.Collections;
using System.Collections.Generic;

namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IDiscoveryViewModel
  {

    /// <summary>
    /// Same event name and handler type as the one on ICredentials.
    /// </summary>
    event PropertyChangedEventHandler ShouldRememberChanged;

    ObservableRangeCollection<ObservableGroup<string, IDiscoveredDeviceViewModel>> DevicesGrouped { get; }



    /// <summary>
    /// Create  a group for <see cref="DiscoveryRelationshipAction.Manual"/>
    /// </summary>
    ObservableGroup<string, IDiscoveredDeviceViewModel> MyDiscoveredDevices { get; }


    /// <summary>
    /// Create  a group for <see cref="DiscoveryRelationshipAction.Favorite"/>
    /// </summary>
    ObservableGroup<string, IDiscoveredDeviceViewModel> MyFavoriteDevices { get; }

    /// <summary>
    ///  Create  a group for <see cref="DiscoveryRelationshipAction.Default"/>
    /// Create a group for a both <see cref="FilterSelection.Manual"/> and <see cref="FilterSelection.Favorite"/>
    /// </summary>
    ObservableGroup<string, IDiscoveredDeviceViewModel> MyManuallyAddedDevices { get; }


    /// <summary>
    /// Recently Used Devices, The last 5 devices connected to.
    /// </summary>
    ObservableGroup<string, IDiscoveredDeviceViewModel> MyRecentlyUsedDevices { get; }

    ObservableGroup<string, IDiscoveredDeviceViewModel> RememberMeHistory { get; }
    ObservableGroup<string, IDiscoveredDeviceViewModel> AllDevices { get; }
    bool RememberMeHistoryNotEmpty { get; }
    #region Commands
    ICommand StartCommand { get; }
    ICommand StopCommand { get; }
    ICommand AddSingleDeviceToRememberMeHistoryCommand { get; }
    ICommand RemoveSingleDeviceFromRememberMeHistoryCommand { get; }
    ICommand RemoveAllDevicesFromRememberMeHistoryCommand { get; }
    ICommand SortCommand { get; }
    ICommand SortCommandWithDirection { get; }
    ICommand RefreshCommand { get; }
    #endregion

    /// <summary>
    /// The action argument tells which relationship to set, so one method serves more than one kind
    /// of marking.
    /// </summary>
    void SetAsDefault(IDiscoveredDeviceViewModel device, DiscoveryRelationshipAction action);
    void ClearFavorite(IDiscoveredDeviceViewModel device);
    bool Exists(IDiscoveredDeviceViewModel device);
    /// <summary>
    /// macAddress defaults to an empty string, so a two-argument call matches on IP address and
    /// host name with no MAC given.
    /// </summary>
    bool Exists(string ip, string hostName, string macAddress="");
    IDiscoveredDeviceViewModel FindMatch(string macAddress);


    #region Filter

     IDiscoveredDeviceViewModel DefaultDevice { get; set; }
    string DiscoveryFilterIcon { get; }

    #endregion


    string SearchFilterText { get; set; }

    IDiscoveryNoDevicesFoundViewModel NoDevicesDetected { get; }




    void LoadSettings();
    void SaveSettings();

    void Pause();
    void Resume();

    void Add(string key, IDiscoveredDeviceViewModel device);
    /// <summary>
    /// discoveryTimeout defaults to false; pass true when the removal comes from a discovery
    /// timeout rather than a direct call.
    /// </summary>
    void Remove(IDiscoveredDeviceViewModel device, bool discoveryTimeout = false);


    /// <summary>
    /// tabs sre animatable. and are bonded to the command and the colleciton.
    /// </summary>
    ObservableRangeCollection<IDiscoveryFilterTab> TabFilterCollection { get; }
    int CurrentPosition { get; set; }
    #region Filter Refactor
    /// <summary>
    /// Two parallel sort selections exist: SortItems with SelectedSortItem, and
    /// SortItemsAndDirection with SelectedSortItemAndDirection; items are typed only as
    /// IViewModelBase.
    /// </summary>
    IEnumerable<IViewModelBase> SortItems { get; }
    IEnumerable<IViewModelBase> SortItemsAndDirection { get; }
    IViewModelBase SelectedSortItem { get; set; }
    IViewModelBase SelectedSortItemAndDirection { get; set; }
    /// <summary>
    /// Takes the Ascending or Descending value declared with the other combo enumerations.
    /// </summary>
    SortDirection SelectedSortDirection { get; set; }
    #endregion
  }

}
