using System;
using System.Globalization;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Converters
{
	/// <summary>
	/// Passes a non-empty string through; null or empty gives the converter parameter instead.
	/// </summary>
	public class EmptyStringToDefaultValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var text = value as string;
			return string.IsNullOrEmpty(text) ? parameter : text;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
