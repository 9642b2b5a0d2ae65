/*
 * Names queue kinds: Hostname, IPAddressA and IPAddressB, numbered zero to two.
 */
namespace Sharelink.Infrastructure.Services
{
    internal enum QueueType
    {
        Hostname = 0,
        IPAddressA = 1,
        IPAddressB = 2
    }
}
