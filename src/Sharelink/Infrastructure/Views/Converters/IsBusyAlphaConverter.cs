/*
 * Turns a busy flag into an overlay colour: one fixed tinted colour while busy, and transparent
 * otherwise.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Converters {
	public class IsBusyAlphaConverter : IValueConverter {
		#region IValueConverter implementation
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// The value must be a boxed bool; null or any other type makes this cast throw.
			var _isBusy = (bool)value;
			Color _color;
			if (_isBusy)
				_color = Color.FromHex("#800062CC");
			else
				_color = Color.Transparent;
			return _color;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
		#endregion
	}
}
