/*
 * Shows the share count only when there is something to show: the value's string form is parsed as
 * an integer, and only a count above zero returns true. Null, "abc", "0" and "-2" give false; "3"
 * gives true.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Converters
{
    public class ShareCountVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int count = 0;
            if (value != null)
            {
                int.TryParse(value.ToString(), out count);
                return count > 0;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
