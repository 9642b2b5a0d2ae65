/*
 * Turns a bound value into a background colour: any non-null value is read through its string form
 * as a hex colour, and null gives light grey. ConvertBack throws, so bindings must stay one-way.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Converters
{
    internal class BoxViewBackgroundColorConverter : IValueConverter
    {
        //BoxView background color converter

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null
                ? Xamarin.Forms.Color.FromHex(value.ToString())
                : Color.LightGray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
