/*
 * Maps a flag to "ON" when true and "OFF" for false, null or any non-bool value; ConvertBack
 * throws, so the binding is one-way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Converters {
	public class BooleanToHDMITextConverter : IValueConverter {
		private object GetActiveText(object value) {
			if (!(value is bool))
				return "OFF";
			if ((bool)value)
				return "ON";
			return "OFF";
		}
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return GetActiveText(value);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
