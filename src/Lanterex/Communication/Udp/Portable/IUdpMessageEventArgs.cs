/*
 * Exposes a UdpResponse to handlers; any class's inherited ToString satisfies the declared member.
 */
namespace Lanterex.Communication.Udp.Portable
{
    public interface IUdpMessageEventArgs
    {
        UdpResponse Response { get; }

        string ToString();
    }
}
