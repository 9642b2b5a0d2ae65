using System;
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Model
{
    public class UnicastAddress : Sharelink.Data.Abstractions.Services.IUnicastAddress
    {
        /// <summary>
        /// Hides the instance constructor for this class and all derived classes of <see cref="UnicastAddress"/>.
        /// </summary>
        private UnicastAddress() { }

        /// <summary>
        /// Creates a new instance of <see cref="UnicastAddress"/>.
        /// </summary>
        public UnicastAddress(string macAddress, string hostAddress)
        {
            // Empty strings are rejected as well as null. The setters below do not repeat this
            // check.
            if (string.IsNullOrEmpty(macAddress) || string.IsNullOrEmpty(hostAddress))
            {
                throw new ArgumentNullException("'macAddress' or 'hostAddress' cannot be null!");
            }

            this.MacAddress = macAddress;
            this.HostAddress = hostAddress;
        }

        /// <summary>
        /// Gets or sets the MAC address of this unicast address object.
        /// </summary>
        public string MacAddress { get; set; }

        /// <summary>
        /// Gets or sets the IP address of this unicast address object.
        /// </summary>
        public string HostAddress { get; set; }

        /// <summary>
        /// True only when the host address looks like IPv4. IPv6 has no broadcast, so those
        /// addresses report false.
        /// </summary>
        public bool CanBroadcast
        {
            get { return CrossUtility.Current.Network.IP.LooksLikeAnIPv4Address(this.HostAddress); }
        }
    }
}
