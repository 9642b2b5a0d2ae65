/*
 * Result of one connect attempt: the generic response over a discovered device, plus attempt
 * count, duplicate flag, status, credentials and a read-only link to the requesting view model.
 */
using Sharelink.Data.Abstractions.Enums;

namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IConnectableDeviceResponseViewModel: IResponseViewModel<IDiscoveredDeviceViewModel>
  {
    int Attempts { get; set; }
    bool DeviceAlreadyExists { get; set; }
    ConnectStatus ConnectStatus { get; set; }
    IConnectableDeviceViewModel Parent { get;  }
    string HostName { get; set; }
    string Password { get; set; }

  }
}
