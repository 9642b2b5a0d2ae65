using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Converters
{
	/// <summary>
	/// Turns a hex colour string such as "#FAFAFB" into a Color; null or empty gives Color.Default.
	/// </summary>
	public class StringToColorValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var hex = value as string;
			return string.IsNullOrEmpty(hex) ? Color.Default : Color.FromHex(hex);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
