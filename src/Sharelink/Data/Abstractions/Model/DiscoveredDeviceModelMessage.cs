using Lanterex.Platform.Messaging;

namespace Sharelink.Data.Abstractions.Model
{
  /// <summary>
  /// A fresh model of a device; receivers match it to their device by MAC address.
  /// </summary>
  public class DiscoveredDeviceModelMessage : MessageBase
  {
    public DiscoveredDeviceModelMessage(IDiscoveredDevice model)
    {
      Model = model;
    }

    public IDiscoveredDevice Model { get; }
  }
}
