using System.Collections.Generic;

namespace Lanterex.Data.Net
{
    /// <summary>
    /// Discovery instructions define how to build the discovery packet.
    /// </summary>
    public interface IDiscoveryInstruction
    {
        /// <summary>
        /// Bytes to send when searching the network.
        /// </summary>
        byte[] GetBroadcastPacket();
        /// <summary>
        /// Turns bytes received from the given IP into a payload.
        /// </summary>
        IPayload GetPayload(string ip, byte[] buffer);
        /// <summary>
        /// Which of these filters applies is chosen by InstructionFilter.
        /// </summary>
        IEnumerable<string> PartNumberFilter { get; }
        IAddressRange AddressRangeFilter { get; }
        InstructionFilter InstructionFilter { get; }
    }
}
