/*
 * Device information tab: a media option tab that can disconnect by share scope and shows a
 * connected-as icon.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IDeviceInfoTabViewModel: IMediaOptionTab, IDisposable, IViewModelBase
  {
    Task Disconnect(ShareContentType c);
    ICommand DisconnectCommand { get; }
    string ConnectedAsIcon { get; }
  }
}
