/*
 * A unicast target: MAC and host address strings plus a read-only broadcast flag.
 */
namespace Sharelink.Data.Abstractions.Services
{
	public interface IUnicastAddress
	{
		string MacAddress { get; set; }
		string HostAddress { get; set; }
		bool CanBroadcast { get; }
	}
}
