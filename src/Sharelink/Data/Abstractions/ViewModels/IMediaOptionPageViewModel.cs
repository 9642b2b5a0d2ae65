/*
 * Page contract that hosts the media option tabs. It exposes the tab collection with the selected
 * tab and current position, a content sharing manager, stop-sharing and mute-all commands, local
 * and global share counts, pending participant count and moderation state, and the device
 * connection with SendMessage and Disconnect on it.
 */
using System.Collections.ObjectModel;
using Sharelink.Data.Abstractions.Model;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
public interface IMediaOptionPageViewModel
{
  ObservableCollection<IMediaOptionTab> TabCollection { get; }
  IContentSharingManager ContentSharingManager { get; }
  /// <summary>
  /// The argument takes All or My from ShareContentType, choosing the scope of sharing to stop.
  /// </summary>
  Task StopSharing(ShareContentType c);
   ICommand StopSharingCommand { get; }
    ICommand MuteAllAudioCommand { get; }
IMediaOptionTab SelectedTab { get; set; }
    int CurrentPosition { get; set; }
    void CheckIsAllAudioMutedState();
    Task RefreshStreamCount();
    bool IsConnected { get; }
    bool IsAllAudioMuted { get; }
    string CircleIcon { get; }
    int LocalShareCount { get; set; }
    int GlobalShareCount { get; set; }
    IDiscoveredDeviceViewModel MayLakeDevice { get; }
    int PendingParticipantsCount { get;  }
    bool IsSpecialUiElementsVisible { get; set; }
    bool IsViewLoaded { get; set; }
    IModerateRunTimeViewModel ModerateRuntimeVm { get; }
    int ConnectionID { get; }
    Task SendMessage(string json);
    Task Disconnect();
}
}
