/*
 * Checks a single host name label: it must be 1 to 63 characters long, start with a letter, not
 * end with a hyphen, and contain only letters, digits and hyphens.
 */
namespace Sharelink.Infrastructure.Model.Validation
{
    public class HostNameRule : Rule, IValidationRule
    {
        public HostNameRule()
        {
            this.MinLength = 1;
            this.MaxLength = 63;
        }

        public uint MaxLength { get; private set; }
        public uint MinLength { get; private set; }

        public bool Validate(string value, System.Globalization.CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // A dot fails the character loop, so "a.b" is rejected; only single labels pass.
            var chars = value.ToCharArray();

            if (value.Length > MaxLength || value.Length < MinLength)
            {
                return false;
            }

            // char.IsLetter accepts any Unicode letter, not only ASCII. For example, "1host" fails
            // here.
            if (!char.IsLetter(value[0]))
            {
                return false;
            }

            // "host-" fails here, while "host-1" passes.
            if (value[value.Length - 1].Equals('-'))
            {
                return false;
            }

            foreach (char c in chars)
            {
                if (!char.IsLetterOrDigit(c) && !c.Equals('-'))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
