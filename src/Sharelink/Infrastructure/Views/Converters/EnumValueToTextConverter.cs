/*
 * Base converter that shows an enum value as its name with underscores turned into spaces;
 * subclasses remap the value first and then call this Convert.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Converters {
	public class EnumValueToTextConverter : IValueConverter {
		public string GetTextFromEnumValue(object enumValue) {
			// Double underscores are replaced first, so "A__B" becomes "A B" with one space and
			// "View_Only" becomes "View Only"; a null value makes the ToString call throw.
			return enumValue.ToString().Replace("__", " ").Replace('_', ' ');
		}
		public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return GetTextFromEnumValue(value);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
