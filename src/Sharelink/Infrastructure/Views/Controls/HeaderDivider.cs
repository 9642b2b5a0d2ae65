/*
 * Full-width rule in the app's Divider color, 0.5 units tall on iOS and 1 elsewhere. Unlike
 * FooterDivider, it stays visible on every platform.
 */
using Lanterex.Platform;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class HeaderDivider : ContentView
    {
        public HeaderDivider()
        {
            // The cast throws if the Divider resource is absent or is not a Color.
            var boxView = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)Application.Current.Resources["Divider"],
                HeightRequest = CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? 0.5 : 1
            };

            Content = boxView;
        }
    }
}
