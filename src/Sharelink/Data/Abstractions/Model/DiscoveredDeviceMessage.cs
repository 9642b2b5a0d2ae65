using Lanterex.Platform.Messaging;
using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Data.Abstractions.Model
{
  /// <summary>
  /// Sent by a device view model after discovery updated its model; Vm is also the Sender.
  /// </summary>
  public class DiscoveredDeviceMessage : MessageBase
  {
    public DiscoveredDeviceMessage(IDiscoveredDeviceViewModel vm, IDiscoveredDevice model)
      : base(vm)
    {
      Vm = vm;
      Model = model;
    }

    public IDiscoveredDeviceViewModel Vm { get; }
    public IDiscoveredDevice Model { get; }
  }
}
