/*
 * Pairs a broadcast address string with a network interface from the sockets plugin.
 */
using Sockets.Plugin.Abstractions;

namespace Lanterex.Communication.Udp.Portable
{
    public interface IUnicastNetworkInformation
    {
        string BroadcastAddress { get; }
        ICommsInterface NetworkInterface { get; }
    }
}
