/*
 * Shows a role as text, with None and MobileMirroring displayed as Basic; other roles go straight
 * through the base underscore-to-space conversion.
 */
using System;
using System.Globalization;
using Sharelink.Data.Abstractions.Enums;

namespace Sharelink.Infrastructure.Views.Converters {
	public class RoleEnumValueToTextConverter: EnumValueToTextConverter {
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// The value must be a Role; any other type makes this cast throw.
			Role _valueRole = (Role)value;
			if (_valueRole == Role.None || _valueRole == Role.MobileMirroring)
				_valueRole = Role.Basic;
			return base.Convert(_valueRole, targetType, parameter, culture);
		}
	}
}
