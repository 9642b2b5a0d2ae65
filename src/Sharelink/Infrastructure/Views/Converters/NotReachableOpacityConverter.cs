using System;
using System.Globalization;
using Sharelink.Data.Abstractions;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Converters
{
	/// <summary>
	/// Dims a card whose Relationship holds NotReachable to half opacity; other values give full
	/// opacity.
	/// </summary>
	public class NotReachableOpacityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is DiscoveryRelationshipFlags flags && flags.HasFlag(DiscoveryRelationshipFlags.NotReachable))
				return 0.5;
			return 1.0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
