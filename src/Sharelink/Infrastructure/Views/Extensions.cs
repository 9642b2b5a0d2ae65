using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views {
    /// <summary>
    /// Builds an ARGB hex string with alpha first, e.g. opaque red (1,0,0,1) gives "#FFFF0000";
    /// channels are truncated, not rounded.
    /// </summary>
    public static class Extensions {
        public static string ToHex(this Color color) {
            int red = (int)(color.R * 255);
            int green = (int)(color.G * 255);
            int blue = (int)(color.B * 255);
            int alpha = (int)(color.A * 255);
            string hex = $"#{alpha:X2}{red:X2}{green:X2}{blue:X2}";

            return hex;
        }

        /// <summary>
        /// Runs action on element and returns element, so setup can follow an initializer.
        /// </summary>
        public static T Action<T>(this T element, System.Action<T> action) where T : Element {
            action(element);
            return element;
        }

        /// <summary>
        /// Sets the label's font size from four named sizes in SharelinkApp.Font.GetNamedSize order.
        /// </summary>
        public static void SetFontSize(this Label label, NamedSize iOSTablet, NamedSize androidTablet, NamedSize iOSPhone, NamedSize androidPhone) {
            label.FontSize = SharelinkApp.Font.GetNamedSize(typeof(Label), iOSTablet, androidTablet, iOSPhone, androidPhone);
        }
    }
}
