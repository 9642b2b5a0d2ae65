/*
 * Chooses the identity used for a connection: IP address (0) or host name (1).
 */
namespace Sharelink.Data.Abstractions.ViewModels
{
	public enum ConnectProperty
	{
		IPAddress = 0,
		Hostname = 1
	}
}
