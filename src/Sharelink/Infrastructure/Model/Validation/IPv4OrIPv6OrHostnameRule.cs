/*
 * Chooses one validator based on how the string looks and returns that validator's verdict.
 */
using Sharelink.Plugin.Utility;
using System.Globalization;

namespace Sharelink.Infrastructure.Model.Validation
{
    public class IPv4OrIPv6OrHostnameRule : IValidationRule
    {
        public bool Validate(string value, CultureInfo cultureInfo)
        {
            // The IPv6 test runs first. A colon-containing string would otherwise reach the
            // host-name rule, which rejects ':'.
            if (IPv6Rule.LooksLikeAnIPv6Address(value))
            {
                return IPv6Rule.Validate(value);
            }

            if (CrossUtility.Current.Network.IP.LooksLikeAnIPv4Address(value))
            {
                IPv4Rule rule = new IPv4Rule();
                return rule.Validate(value, cultureInfo);
            }

            // Anything that looks like neither address form is judged as a host name.
            HostNameRule hostRule = new HostNameRule();
            return hostRule.Validate(value, cultureInfo);
        }
    }
}
