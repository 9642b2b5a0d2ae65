/*
 * Credential event data extended with the device the request concerns.
 */
using Lanterex.Platform.Net;
using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Data.Abstractions.Services
{
	public interface ICredentialExtendedEventArg :
		ICredentialEventArg
	{
		IDiscoveredDeviceViewModel ActiveDevice { get; }
	}
}
