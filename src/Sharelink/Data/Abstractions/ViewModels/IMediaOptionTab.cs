/*
 * One tab on the media option page: it links back to its page through Parent, holds a range
 * collection of shareable options, and repeats the page's stop-sharing and mute-all commands and
 * its StopSharing method.
 */
using System;
using System.Windows.Input;
using Sharelink.Data.Abstractions.Collections;
using System.Threading.Tasks;

namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IMediaOptionTab : IDisposable, IViewModelBase
  {
    bool IsSharing { get; }
    ObservableRangeCollection<IShareableViewModel> ShareOptions { get; }
    MediaTabOptionType MediaTabOptionId { get; }
    IMediaOptionPageViewModel Parent { get; }
    IDiscoveredDeviceViewModel DiscoveredDevice { get; }
    ICommand StopSharingCommand { get; }
    ICommand MuteAllAudioCommand { get; }
    Task StopSharing(ShareContentType c);
    string ImageSource { get; }
  }
}
