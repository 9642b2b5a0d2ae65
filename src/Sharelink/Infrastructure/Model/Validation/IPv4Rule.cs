/*
 * Validates dotted-quad IPv4 text. Validate rejects null, empty or too-short input, then
 * ValidateIPv4Address checks the dot layout and passes each part to ValidateOctet. ValidateOctet
 * parses the part as an integer and checks it against the Minimum and Maximum of the
 * OctetDescriptor registered for that position. The Octets table built in the constructor is keyed
 * 0 to 3 and is the only source of these ranges.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sharelink.Plugin.Abstractions.Utility;

namespace Sharelink.Infrastructure.Model.Validation
{
    public class IPv4Rule : Rule, IValidationRule
    {
        internal const uint MIN_LENGTH = 7;
        internal const uint MAX_LENGTH = 15;

        char[] delim = new[] { '.' };
        /// <summary>
        /// Keyed by zero-based octet index. The loop below never asks for an index above 3, because
        /// the dot count is capped at three.
        /// </summary>
        IDictionary<int, OctetDescriptor> Octets = new Dictionary<int, OctetDescriptor>(4);

        public IPv4Rule()
        {
            this.MinLength = MIN_LENGTH;
            this.MaxLength = MAX_LENGTH;
            Octets.Add(0, new OctetDescriptor(1, OctetPosition.First));
            Octets.Add(1, new OctetDescriptor(OctetPosition.Second));
            Octets.Add(2, new OctetDescriptor(OctetPosition.Third));
            Octets.Add(3, new OctetDescriptor(OctetPosition.Fourth));
        }

        public string DisplayName { get; set; }
        public uint MinLength { get; set; }
        public uint MaxLength { get; set; }

        public bool Validate(string value, CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // For example, "1.1.1" (5 characters) fails the minimum of 7.
            if (value.Length < MinLength)
            {
                return false;
            }

            return ValidateIPv4Address(value, cultureInfo);
        }

        private bool ValidateOctet(string value, int index, CultureInfo cultureInfo)
        {
            var oRange = GetOutOfRangeMessage(index);
            int parsed = -1;
            // NumberStyles.Integer allows surrounding whitespace and a leading sign, and the
            // culture's number format applies. An empty string never parses.
            bool didValidate = int.TryParse(value, NumberStyles.Integer, cultureInfo.NumberFormat, out parsed);
            if (!didValidate)
            {
                return false;
            }

            if (parsed < oRange.Item1.Minimum || parsed > oRange.Item1.Maximum)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only Item1, the descriptor, is read by ValidateOctet.
        /// </summary>
        private System.Tuple<OctetDescriptor, string> GetOutOfRangeMessage(int index)
        {
            return new System.Tuple<OctetDescriptor, string>(Octets[index], "something went wrong");
        }

        private bool ValidateIPv4Address(string value, CultureInfo cultureInfo)
        {
            bool rule = false;
            // RemoveEmptyEntries drops the empty part after a trailing dot, so "1.2.3." splits
            // into 3 parts.
            var octs = value.Split(delim, System.StringSplitOptions.RemoveEmptyEntries);
            // Rejects runs such as "1..2.3", which RemoveEmptyEntries would otherwise hide.
            if (HasConsequtiveCharacters(value.ToCharArray(), '.'))
            {
                return false;
            }

            // Exactly three dots are required, checked by the two tests below.
            var delimCount = value.Count(x => x == '.');
            if (delimCount < 3)
            {
                return false;
            }

            if (delimCount > 3)
            {
                return false;
            }

            // Rejects a leading dot, for example ".1.2.3".
            if (!char.IsNumber(value.ToCharArray()[0]))
            {
                return false;
            }

            for (int i = 0; i <= octs.Length - 1; i++)
            {
                var o = octs[i];
                rule = ValidateOctet(o, i, cultureInfo);
                if (!rule)
                {
                    return rule;
                }

                // Catches a missing last octet. For "1.2.3." the parts are 3, so at i=2 the check
                // validates "" for index 3. That parse fails, and the whole address fails.
                if (!(octs.Length > (i + 1)) && (i + 1) < 4)
                {
                    rule = ValidateOctet(string.Empty, i + 1, cultureInfo);
                    if (!rule)
                    {
                        return rule;
                    }
                }
            }

            return true;
        }
    }
}
