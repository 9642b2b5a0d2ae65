/*
 * Turns a device's access mode into display text, reading the mode from the converter parameter
 * rather than the bound value. View_and_Remote and Admin both show as "View and Remote", and every
 * other mode shows as "View Only".
 */
using System;
using System.Globalization;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Model;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Converters {
	public class AccessModeEnumValueToTextConverter : EnumValueToTextConverter {
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// The parameter must be an IDiscoveredDevice, since the next line reads its
			// AccessModeEnum without a null check.
			var _device = parameter as IDiscoveredDevice;
			AccessMode _accessMode = _device.AccessModeEnum;
			AccessModeText _accessModeText = AccessModeText.View_Only;
			if (_accessMode == AccessMode.View_and_Remote || _accessMode == AccessMode.Admin)
				_accessModeText = AccessModeText.View_and_Remote;

			return base.Convert(_accessModeText, targetType, parameter, culture);
		}
	}
}
