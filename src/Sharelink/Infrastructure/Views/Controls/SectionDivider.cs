/*
 * Divider in the app's Divider color. On iOS it is inset 16 units from the left and drawn 0.5
 * units tall; other platforms get no inset and a height of 1.
 */
using Lanterex.Platform;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class SectionDivider : ContentView
    {
        public SectionDivider()
        {
            Padding = CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? new Thickness(16, 0, 0, 0) : new Thickness(0);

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
