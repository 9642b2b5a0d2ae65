using Sharelink.Data.Abstractions.Model;

namespace Sharelink.Data.Abstractions.EventArgs
{
	/// <summary>
	/// Raised by the discovery service for a device that answered, carrying that device.
	/// </summary>
	public class DiscoveredEventArgs : System.EventArgs, IDiscoveredEventArgs
	{
		public DiscoveredEventArgs(IDiscoveredDevice model)
		{
			Model = model;
		}

		public IDiscoveredDevice Model { get; }
	}
}
