/*
 * One shared stream on screen: identified by stream and connection IDs, placed by a
 * QuadrantPosition, with read-only flags for which corners are active and which margins apply,
 * plus stop and stop-HDMI-fullscreen commands.
 */
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IManageContentViewModel
  {
    ICommand StopCommand { get; }
    bool IsStopEnabled { get; set; }
    string StopButtonBorderColor { get; }
    QuadrantPosition Position { get; set; }
    int StreamId { get; }
    int ConnectionId { get; }
    string UserName { get; set; }
    string AsyncUriTemplate { get;}
    string StopAllButtonImage { get; }
    bool TopLeftActive { get; }
    bool TopRightActive { get; }
    bool BottomRightActive { get; }
    bool BottomLeftActive { get; }
    bool HasTopMargin { get; }
    bool HasRightMargin { get; }
    bool HasBottomMargin { get; }
    bool HasLeftMargin { get; }
    ICommand StopHDMIFullScreenCommand { get; }
  }
}
