/*
 * Manage tab: a media option tab with a settable waiting list length.
 */
using System;
namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IManageTabViewModel: IMediaOptionTab, IDisposable, IViewModelBase
  {
    int WaitingListLength { get; set; }
  }
}
