/*
 * Converter that decides whether a badge shows: true for any non-empty string except "0", so "3"
 * or "00" show, while "", "0", null or a non-string hide.
 */
using System;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    class BadgeLabelVisibleValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string v)
                return !string.IsNullOrEmpty(v) && v.CompareTo("0") != 0;

            return false;
        }

        /// <summary>
        /// Only one-way conversion is supported; a two-way binding would reach this and throw.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
