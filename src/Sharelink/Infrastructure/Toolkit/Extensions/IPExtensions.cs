/*
 * Validates and normalizes IP address strings and does byte-level range checks and subnet
 * arithmetic on IPAddress values. Both TryParse overloads go through SanitizeOctets, which uses
 * IsValidIP to accept only four-part dotted IPv4 or any IPv6 that IPAddress.TryParse takes, strips
 * leading zeros from each IPv4 octet, and validates the rebuilt string again. IsWithinRange,
 * GetBroadcastAddress and GetNetworkAddress work on the raw address bytes, and IsInSameSubnet
 * compares the network addresses that two addresses yield under one mask.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Sharelink.Infrastructure.Toolkit.Extensions
{
    public static class IPExtensions
    {
        /// <summary>
        /// IPAddress.TryParse also accepts shortened IPv4 forms such as "10.1", so IPv4 input must
        /// additionally contain exactly three dots; IPv6 input needs no further check.
        /// </summary>
        static bool IsValidIP(string ipAddress)
        {
            IPAddress tempip = null;

            if (IPAddress.TryParse(ipAddress, out tempip))
            {
                if (tempip.AddressFamily == AddressFamily.InterNetwork)
                    return ipAddress.Count(c => c == '.') == 3;
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        static bool SanitizeOctets(string ipString, out string ip)
        {
            ip = string.Empty;

            if (IsValidIP(ipString))
            {
                // IPv6 text is returned as given, without any octet rewriting.
                if (IPAddress.Parse(ipString).AddressFamily == AddressFamily.InterNetworkV6)
                {
                    ip = ipString;
                    return true;
                }

                var octets = ipString.Split(new[] { "." },
                                            System.StringSplitOptions.RemoveEmptyEntries);

                var sb = new StringBuilder();

                // octets is an array, so Count() takes the ICollection path and returns its
                // length.
                for (var index = 0; index <= octets.Count() - 1; index++)
                    try
                    {
                        var segment = octets[index];

                        if (string.IsNullOrEmpty(segment))
                            continue;

                        // Are there leading zeros?
                        while (segment.StartsWith("0") && segment.Trim().Length > 1)
                            // Compress to single zero (0)
                            segment = segment.Remove(0, 1);

                        sb.Append(segment);

                        // Dots follow only the first three octets, so the rebuilt string has no
                        // trailing separator.
                        if (index < 3)
                            // Add the octets separator here...
                            sb.Append(".");
                    }
                    catch
                    {
                    }

                // The rebuilt string must pass the same validation as the input before it is
                // handed back.
                if (IsValidIP(sb.ToString()))
                {
                    ip = sb.ToString();
                    return true;
                }
                else
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Tries to parse the <paramref name="ipAddr"/> into well-formed string.
        /// </summary>
        /// <param name="ipAddr">The IP Address to parse.</param>
        public static bool TryParse(string ipAddr, out string ipStringResult)
        {
            // On failure the out value stays empty.
            ipStringResult = string.Empty;
            return SanitizeOctets(ipAddr, out ipStringResult);
        }

        /// <summary>
        /// Tries to parse the <paramref name="ipAddr"/> into well-formed IP Address.
        /// </summary>
        /// <param name="ipAddr">The IP Address to parse.</param>
        public static bool TryParse(string ipAddr, out IPAddress ipAddressResult)
        {
            // ipAddressResult stays null unless sanitizing succeeds.
            ipAddressResult = null;

            string parsedAddr = string.Empty;
            var canParse = SanitizeOctets(ipAddr, out parsedAddr);

            if (canParse)
            {
                // parsedAddr has already passed IsValidIP, so Parse works on text known to parse.
                ipAddressResult = IPAddress.Parse(parsedAddr);
                return canParse;
            }
            return false;
        }

        public static bool IsWithinRange(this IPAddress address, IPAddress lower, IPAddress upper)
        {
            if (lower == null || upper == null)
                return false;
            byte[] a = address.GetAddressBytes();
            byte[] l = lower.GetAddressBytes();
            byte[] u = upper.GetAddressBytes();
            bool isInLowerBound = true;
            bool isInUpperBound = true;
            // The loop ends early once neither bound is still tied, since the remaining bytes
            // cannot change the outcome.
            for (int i = 0; i < l.Length && (isInLowerBound || isInUpperBound); i++)
            {
                if ((isInLowerBound && a[i] < l[i]) ||
                    (isInUpperBound && a[i] > u[i]))
                {
                    return false;
                }

                isInLowerBound &= (a[i] == l[i]);
                isInUpperBound &= (a[i] == u[i]);
            }
            return true;
        }

        public static IPAddress GetBroadcastAddress(this IPAddress address, IPAddress subnetMask)
        {
            byte[] ipAdressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

            // The address and the mask must be of the same family, e.g. four bytes each for IPv4.
            if (ipAdressBytes.Length != subnetMaskBytes.Length)
                throw new System.ArgumentException("Lengths of IP address and subnet mask do not match.");

            byte[] broadcastAddress = new byte[ipAdressBytes.Length];
            for (int i = 0; i < broadcastAddress.Length; i++)
            {
                broadcastAddress[i] = (byte)(ipAdressBytes[i] | (subnetMaskBytes[i] ^ 255));
            }
            return new IPAddress(broadcastAddress);
        }

        public static IPAddress GetNetworkAddress(this IPAddress address, IPAddress subnetMask)
        {
            byte[] ipAdressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

            if (ipAdressBytes.Length != subnetMaskBytes.Length)
                throw new System.ArgumentException("Lengths of IP address and subnet mask do not match.");

            byte[] broadcastAddress = new byte[ipAdressBytes.Length];
            for (int i = 0; i < broadcastAddress.Length; i++)
            {
                broadcastAddress[i] = (byte)(ipAdressBytes[i] & (subnetMaskBytes[i]));
            }
            return new IPAddress(broadcastAddress);
        }

        public static bool IsInSameSubnet(this IPAddress source, IPAddress address, IPAddress subnetMask)
        {
            IPAddress network1 = address.GetNetworkAddress(subnetMask);
            IPAddress network2 = source.GetNetworkAddress(subnetMask);

            // Both addresses are reduced with the same mask, so they are equal exactly when they
            // share every network bit.
            return network1.Equals(network2);
        }
    }
}
