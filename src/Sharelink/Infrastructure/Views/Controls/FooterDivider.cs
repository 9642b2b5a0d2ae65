/*
 * Thin full-width rule in the app's Divider color resource, shown only on iOS.
 */
using Lanterex.Platform;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class FooterDivider : ContentView
    {
        public FooterDivider()
        {
            // On other platforms the divider is hidden, so the 1-unit height below only matters if
            // IsVisible is set later.
            IsVisible = CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS;

            var boxView = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color) Application.Current.Resources["Divider"],
                HeightRequest = CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? 0.5 : 1,
            };

            Content = boxView;
        }
    }
}
