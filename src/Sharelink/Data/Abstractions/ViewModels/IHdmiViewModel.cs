/*
 * HDMI share control: on, off and fullscreen commands with matching state flags, a busy flag, and
 * events that ask the view to show a dialog of a given HDMIDialogType or report that button
 * visibility changed.
 */
using System;
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IHdmiViewModel: IShareableViewModel,IViewModelBase, IDisposable
  {
    event EventHandler<HDMIDialogType> ShowHdmiDialog;
    event EventHandler IsHdmiButtonsVisibleChanged;

    string HdmiName { get; set; }
    bool IsHdmiButtonsVisible { get; set; }
    bool IsHDMIBusy { get; }
    bool IsHdmiOnActive { get; }
    bool IsHdmiOffActive { get; }
    bool IsHdmiFullscreenActive { get; set; }
    bool IsHdmiFullscreenEnabled { get; }

    ICommand HdmiOnCommand { get; }
    ICommand HdmiOffCommand { get; }
    ICommand HdmiFullscreenCommand { get; }
  }
}
