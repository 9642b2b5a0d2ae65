/*
 * Builds the share-count caption by parsing the bound value's string form as an integer. Null and
 * unparsable text both count as zero, so "abc" gives "Sharing 0 content" and "5" gives "Sharing 5
 * content".
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Converters
{
    public class ShareCountStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int count = 0;
            if (value != null)
            {
                int.TryParse(value.ToString(), out count);
                return $"Sharing {count} content";
            }

            return "Sharing 0 content";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
