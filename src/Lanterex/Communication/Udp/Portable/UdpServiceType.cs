/*
 * Flag values combine bitwise; for example, Default | GCPro equals 5, while None is 0.
 */
using System;

namespace Lanterex.Communication.Udp.Portable
{
    [Flags]
    public enum UdpServiceType
    {
        None = 0,
        Default = 1,
        ICRON = 2,
        GCPro = 4
    }
}
