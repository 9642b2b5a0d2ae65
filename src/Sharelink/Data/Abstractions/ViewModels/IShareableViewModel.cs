/*
 * Contract for one shareable source on a media tab: Start and Stop, audio mute, a share count with
 * badge text and the list of shared stream IDs, row and state icons, and links to its parent tab
 * and device.
 */
using Sharelink.Data.Abstractions.Enums;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.Generic;

namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IShareableViewModel : IViewModelBase
  {
    void RefreshStreamCount();
    string BadgeText { get; set; }
    List<int> ListOfSharedStreamIDs { get; }
    Task<bool> Start();
    Task Stop();
    void SetMuteAudio(bool state);

    string RowHeaderIcon { get; }
    string ActiveIcon { get; }
    string CircleIcon { get; }

    Task<bool> CanShareStream();

    bool CanShowActiveIcon { get; }
    bool CanShowCircleIcon { get; }

    bool IsEnabled { get; set; }
    bool IsSharing { get; }
    bool IsAudioMuted { get; }
    int Count { get; }

    void SetCount(int value);

    ICommand StartCommand { get; }
    ICommand StopCommand { get; }
    ICommand MuteCommand { get; }
    IMediaOptionTab Parent { get; }
    ShareActionType ShareableType { get; }
    IDiscoveredDeviceViewModel DiscoveredDevice { get; }
    /// <summary>
    /// Both old events carry Obsolete with the error flag, so code that subscribes to them does not
    /// compile; status changes arrive through SharingStatusChanged with a SharingStatus value.
    /// </summary>
    [Obsolete("'SharingStarted' has been deprecated. Please use 'SharingStatusChanged' instead!", true)]
    event EventHandler SharingStarted;
    [Obsolete("'ShareTimeout' has been deprecated. Please use 'SharingStatusChanged' instead!", true)]
    event EventHandler ShareTimeout;
    event EventHandler<Enums.SharingStatus> SharingStatusChanged;
    void IncrementCount();
    /// <summary>
    /// Declared directly because the interface does not inherit IDisposable, so a using statement
    /// cannot take a value typed only by this interface.
    /// </summary>
    void Dispose();
  }
}
