/*
 * Network helpers: a shared, lazily created IP validator, a random MAC-style address string, and
 * host-name resolution that returns the input when it can't resolve. GetHostAddressAsync skips DNS
 * for input the IPv4 heuristic accepts and logs failures through the debug logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Sharelink.Plugin.Abstractions.Utility;

namespace Sharelink.Plugin.Utility
{
    public class Network : INetwork
    {
        /// <summary>
        /// With PublicationOnly, racing threads may each build an IP instance, but only the first
        /// one stored is ever handed out.
        /// </summary>
        private static readonly Lazy<IIP> IPInstance = new Lazy<IIP> ( () => new IP () , System.Threading.LazyThreadSafetyMode.PublicationOnly );

        public IIP IP
        {
            get
            {
                return IPInstance.Value;
            }
        }

        private static Random random = new Random ();

        /// <summary>
        /// Three fixed leading bytes plus three random ones, written by BitConverter.ToString as
        /// uppercase hex pairs joined by hyphens, e.g. "00-05-A6-3F-9C-01".
        /// </summary>
        public string CreateMacAddress ()
        {
            var buf = new byte[3];
            random.NextBytes ( buf );

            var macAddressBts = new List<byte> ( 6 ) { 0x00 , 0x05 , 0xA6 };

            macAddressBts.AddRange ( buf );

            return BitConverter.ToString ( macAddressBts.ToArray () );
        }

        public async Task<string> GetHostAddressAsync ( string hostName )
        {
            // Goes through the CrossUtility.Current singleton, not through this instance's IP
            // property.
            if ( CrossUtility.Current.Network.IP.LooksLikeAnIPv4Address ( hostName ) )
                return await Task.FromResult ( hostName );

            try
            {
                // Takes the first resolved address. An IPv4-mapped IPv6 result comes back in its
                // IPv4 form, any other address as it is.
                var first =
                ( await Dns.GetHostAddressesAsync ( hostName ) ).FirstOrDefault ();

                if ( first != null)
                    return await Task.FromResult ( ( first.IsIPv4MappedToIPv6 ? first.MapToIPv4 () : first ).ToString () );

                return await Task.FromResult ( hostName );
            }
            catch ( SocketException socketException )
            {
                CrossUtility.Current.DebugLogger.Error ( socketException );
            }
            catch ( Exception ex )
            {
                CrossUtility.Current.DebugLogger.Error ( ex );
            }

            // Reached only after a logged exception, so the caller gets the host name back instead
            // of an error.
            return await Task.FromResult ( hostName );
        }
    }
}
