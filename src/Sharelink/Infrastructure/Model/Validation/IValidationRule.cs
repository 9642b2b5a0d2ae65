/*
 * Declares a culture-aware check reporting whether a string value is valid.
 */
using System.Globalization;

namespace Sharelink.Infrastructure.Model.Validation
{
    public interface IValidationRule
    {
        bool Validate(string value, CultureInfo cultureInfo);
    }
}
