/*
 * Reports whether a bound value has visible text by checking its string form, so null, "" and "
 * " give false while "a" or any number gives true. ConvertBack throws, so use one-way bindings
 * only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Converters
{
    internal class StringToBoolValueConverter : IValueConverter
    {
        //String to bool value converter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrWhiteSpace(value?.ToString()))
            {
                return false;
            }

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
