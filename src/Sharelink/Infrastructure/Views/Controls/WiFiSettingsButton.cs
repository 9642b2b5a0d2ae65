/*
 * Gives a Wi-Fi settings button a fixed 150 by 60 size, white text on the PrimaryDark application
 * resource colour and a transparent border. Its corner radius, border width and font size are
 * picked once, in the constructor, from the platform and device idiom.
 */
using Lanterex.Platform;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    /// <summary>
    /// Class WiFiSettingsButton.
    /// </summary>
    /// <seealso cref="Xamarin.Forms.Button" />
    public class WiFiSettingsButton : Button
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WiFiSettingsButton"/> class.
        /// </summary>
        public WiFiSettingsButton()
        {
            WidthRequest = 150;
            HeightRequest = 60;
            // On iOS the corner radius is 8 and elsewhere 4. The border width below uses the same
            // platform test (8 versus 3).
            CornerRadius = CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? 8 : 4;
            BorderWidth = CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? 8 : 3;
            BorderColor = Color.Transparent;
            // The cast throws if PrimaryDark is missing from the application resources or holds
            // something other than a Color.
            BackgroundColor = (Color) Application.Current.Resources["PrimaryDark"];
            TextColor = Color.White;
            FontAttributes = FontAttributes.None;
            // Phones get the Small named size, and every other idiom gets Medium.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
            }
            else
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
            }
        }
    }
}
