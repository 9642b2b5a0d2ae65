/*
 * Recognizes and validates IPv6 text in two stages. LooksLikeAnIPv6Address is a cheap shape test:
 * length 4 to 40, contains a colon, has at least one hex digit, and has no characters other than
 * hex digits and colons. The static Validate confirms the value by parsing it with
 * IPAddress.TryParse and requiring the InterNetworkV6 family. The instance Validate ignores the
 * culture and forwards to the static one, so the rule can also be used through IValidationRule.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;

namespace Sharelink.Infrastructure.Model.Validation
{
    public class IPv6Rule : Rule, IValidationRule
    {
        private const string HasHexCharPattern = "[a-fA-F0-9]+";
        private const string NotIPv6CharPattern = "[^a-fA-F0-9:]+";

        internal const uint MIN_LENGTH = 4;
        internal const uint MAX_LENGTH = 40;

        char[] delim = new[] { ':' };

        public IPv6Rule()
        {
            this.MinLength = MIN_LENGTH;
            this.MaxLength = MAX_LENGTH;
        }

        public uint MinLength { get; set; }
        public uint MaxLength { get; set; }
        /// <summary>
        /// The culture is not used for IPv6 checks.
        /// </summary>
        public bool Validate(string value, CultureInfo cultureInfo)
        {
            return Validate(value);
        }

        static bool ValidateIPv6Address(string value)
        {
            // TryParse also accepts IPv4 text, so the address family must be checked next.
            IPAddress valueAsIpAddress = null;
            if (!IPAddress.TryParse(value, out valueAsIpAddress))
            {
                return false;
            }

            if (valueAsIpAddress.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6)
            {
                return false;
            }

            return true;
        }

        public static bool Validate(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // A short form such as "::1" (3 characters) fails the minimum of 4, both here and in
            // the shape test.
            if (value.Length < IPv6Rule.MIN_LENGTH)
            {
                return false;
            }

            return ValidateIPv6Address(value);
        }

        public static bool LooksLikeAnIPv6Address(string hostOrAddress)
        {
            if (string.IsNullOrWhiteSpace(hostOrAddress))
            {
                return false;
            }

            if (hostOrAddress.Length < IPv6Rule.MIN_LENGTH || hostOrAddress.Length > IPv6Rule.MAX_LENGTH)
            {
                return false;
            }

            if (hostOrAddress.IndexOf(':') < 0)
            {
                return false;
            }

            // For example, ":::" has colons but no hex digit, so it is rejected.
            if (!Regex.IsMatch(hostOrAddress, HasHexCharPattern))
            {
                return false;
            }

            // Any dot or '%' fails here, so dotted or scoped forms are not treated as IPv6 even
            // though IPAddress.TryParse accepts them.
            if (Regex.IsMatch(hostOrAddress, NotIPv6CharPattern))
            {
                return false;
            }

            // These checks are very naive and still don't ensure accuracy. But we haven't one better at the moment.
            return true;
        }
    }
}
