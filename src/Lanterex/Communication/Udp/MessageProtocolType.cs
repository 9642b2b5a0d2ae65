/*
 * Enumerates UDP message protocol kinds, with None as the default zero value.
 */
namespace Lanterex.Communication.Udp
{
    public enum MessageProtocolType
    {
        None,
        SisC,
        RipC,
        mDNS
    }
}
