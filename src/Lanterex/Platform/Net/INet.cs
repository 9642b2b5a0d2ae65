/*
 * Bundles the Dns, IP and Nic services with a check of whether a given port is available.
 */
namespace Lanterex.Platform.Net
{
    using Lanterex.Platform.Abstractions;

    public interface INet
    {
        IDns Dns { get; }
        IIP IP { get; }
        INic Nic { get; }

        bool IsPortAvailable(int port2Verify);
    }
}
