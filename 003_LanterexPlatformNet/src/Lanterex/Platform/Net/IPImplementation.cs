using System.Linq;
using System.Net;
using System.Net.Sockets;
using Lanterex.Platform.Abstractions;

namespace Lanterex.Platform.Net
{
    /// <summary>
    /// Address checks of the platform layer.
    /// </summary>
    public class IPImplementation : IIP
    {
        /// <summary>
        /// True for a dotted quad such as "192.168.0.10". IPAddress.TryParse alone would also take
        /// short forms such as "10.1", so exactly four parts are required.
        /// </summary>
        public bool LooksLikeAnIPv4Address(string hostOrAddress)
        {
            if (string.IsNullOrWhiteSpace(hostOrAddress))
            {
                return false;
            }

            var text = hostOrAddress.Trim();
            return IPAddress.TryParse(text, out var address)
                && address.AddressFamily == AddressFamily.InterNetwork
                && text.Count(c => c == '.') == 3;
        }
    }
}
