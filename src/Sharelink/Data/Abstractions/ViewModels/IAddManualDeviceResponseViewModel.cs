namespace Sharelink.Data.Abstractions.ViewModels
{
  /// <summary>
  /// Result of adding a device by hand; Value is the device that was added.
  /// </summary>
  public interface IAddManualDeviceResponseViewModel : IResponseViewModel<IDiscoveredDeviceViewModel>
  {
  }
}
