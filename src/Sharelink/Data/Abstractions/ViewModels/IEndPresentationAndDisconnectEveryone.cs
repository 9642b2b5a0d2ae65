/*
 * Shareable action tied to the device information tab as its parent.
 */
namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IEndPresentationAndDisconnectEveryone: IShareableViewModel, IViewModelBase
  {
    IDeviceInfoTabViewModel Parent { get; }
  }
}
