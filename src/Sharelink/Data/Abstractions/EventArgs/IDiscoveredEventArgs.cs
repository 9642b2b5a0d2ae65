/*
 * Event data for a discovery event; it exposes only the discovered device model.
 */
using Sharelink.Data.Abstractions.Model;

namespace Sharelink.Data.Abstractions.EventArgs
{
	public interface IDiscoveredEventArgs
	{
		IDiscoveredDevice Model { get; }
	}
}
