/*
 * Contract for a view model that collects a host name, password and access code and offers connect
 * and done commands. It reports the outcome through Connected, which carries a response object, or
 * through Canceled, and exposes a message, a status and duplicate-device flags.
 */
using Sharelink.Data.Abstractions.Enums;
using System;
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IConnectableDeviceViewModel: IViewModelBase
  {
    event EventHandler<IConnectableDeviceResponseViewModel> Connected;
    event EventHandler Canceled;
    bool Validate();

    bool DeviceAlreadyExistsByMac { get; }
    string HostDisplayName { get; }
    bool DeviceAlreadyExistsByIPOrHostnameOrMac { get; }
    string HostName { get; set; }
    string Password { get; set; }
    string AccessCode { get; set; }
    ICommand ConnectCommand { get; }
    ICommand DoneCommand { get; }
    IDiscoveredDeviceViewModel Device { get; }
    string Message { get; set; }
    ConnectStatus ConnectStatus { get; }
  }
}
