/*
 * Maps a sharing flag to a button caption: true gives "Stop Sharing", while false, null or any
 * non-bool value gives "Share". ConvertBack throws, so the binding is one-way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Converters {
	public class BooleanToActiveTextConverter : IValueConverter {
		private object GetActiveText(object value) {
			if (!(value is bool))
				return "Share";
			if ((bool)value)
				return "Stop Sharing";
			return "Share";
		}
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return GetActiveText(value);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
