using Lanterex.Forms.Controls;
using Lanterex.Platform;
using Xamarin.Forms;
using DevicePlatform = Lanterex.Platform.Abstractions.Platform;

namespace Lanterex.Forms
{
    /// <summary>
    /// Values that differ by device class, given in the four-value order of PlatformSizeFactor:
    /// iOS tablet, Android tablet, iOS phone, Android phone. "Android" is any platform other than
    /// iOS, and any idiom other than Tablet takes the phone value.
    /// </summary>
    public static class ViewExtensions
    {
        public static T ResolveSize<T>(T ipad, T droidTablet, T ios, T droidPhone)
        {
            var isIos = CrossDeviceInfo.Current.Platform == DevicePlatform.iOS;
            if (Device.Idiom == TargetIdiom.Tablet)
                return isIos ? ipad : droidTablet;
            return isIos ? ios : droidPhone;
        }

        /// <summary>
        /// Sets the property to the value for this device; a NamedSize becomes the host's font size
        /// of that name for the bindable's type.
        /// </summary>
        public static void SetValue<T>(BindableObject bindable, BindableProperty property, PlatformSizeFactor<T> size)
        {
            object value = ResolveSize(size.iPad, size.Tablet, size.iPhoneOrPod, size.DroidPhone);
            if (value is NamedSize namedSize)
                value = Device.GetNamedSize(namedSize, bindable.GetType());
            bindable.SetValue(property, value);
        }

        public static ExtendedLabel GetExtendedLabel(string text, Color textColor, FontAttributes fontAttributes, PlatformSizeFactor<NamedSize> fontSize)
        {
            var label = new ExtendedLabel(fontAttributes)
            {
                Text = text,
                TextColor = textColor
            };
            SetValue(label, Label.FontSizeProperty, fontSize);
            return label;
        }
    }
}
