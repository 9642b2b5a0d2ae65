/*
 * Navigation button that only adds a fixed 150 by 50 size request to the base button's defaults.
 */
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class OnboardNavigationButton : SharelinkButtonBase
    {
        public OnboardNavigationButton()
        {
            WidthRequest = 150;
            HeightRequest = 50;
        }
    }
}
