/*
 * A shareable action whose parent is the device information tab.
 */
namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IDisconnectMyDeviceFromSession: IShareableViewModel, IViewModelBase
  {
    IDeviceInfoTabViewModel Parent { get; }
  }
}
