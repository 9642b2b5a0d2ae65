namespace Sharelink.Infrastructure.Views.Converters
{
    using System;
    using System.Globalization;
    using Sharelink.Data.Abstractions.Enums;
    using Xamarin.Forms;

    /// <summary>
    /// Moderators and participants get a star-sized column, and every other role collapses the
    /// column to zero width.
    /// </summary>
    public class RoleToColumnWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if value is null or not a Role.
            if ((Role)value == Role.Moderator || (Role)value == Role.Participant)
            {
                return new GridLength(1, GridUnitType.Star);
            }
            return new GridLength(0, GridUnitType.Absolute);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
