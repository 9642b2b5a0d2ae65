/*
 * Turns badge text into a visibility flag. The badge shows only for a non-empty string other than
 * exactly "0", and converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    internal class BadgeVisibleValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value becomes null through the as-cast and hides the badge. Strings
            // such as "00" or " 0" are not equal to "0", so they show it.
            if (!string.IsNullOrEmpty(value as string)&& (value as string).CompareTo("0") != 0)
            {
                return true;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
