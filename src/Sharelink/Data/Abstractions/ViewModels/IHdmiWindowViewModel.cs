/*
 * HDMI window view model: a start/stop command, a settable HdmiButtonState and a read-only
 * fullscreen flag.
 */
using Sharelink.Data.Abstractions.Enums;
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IHdmiWindowViewModel: IShareableViewModel, IViewModelBase
  {
    ICommand StartStopCommand { get; }
    HdmiButtonState HdmiState { get; set; }
    bool IsFullScreen { get; }
  }
}
