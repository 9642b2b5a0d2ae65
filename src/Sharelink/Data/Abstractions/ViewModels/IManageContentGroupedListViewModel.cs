/*
 * Grouped view of shared content: content items and HDMI items each sit in range collections of
 * string-keyed groups, with a total count, visibility and fullscreen flags, and a stop-fullscreen
 * command.
 */
using System;
using System.Windows.Input;
using Sharelink.Data.Abstractions.Collections;

namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IManageContentGroupedListViewModel: IDisposable
  {
    ObservableRangeCollection<ObservableGroup<string, IManageContentViewModel>> ContentsGrouped { get; }
    ObservableRangeCollection<ObservableGroup<string, IManageContentViewModel>> HdmiGroup { get; }
    int AllContentsCount { get; }
    bool IsVisibleList { get; }
    bool IsFullScreenMode { get; }
    ICommand StopHDMIFullScreenCommand { get; }
  }
}
