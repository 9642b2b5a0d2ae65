/*
 * Borderless button with a transparent background and zero border width, requesting 150 by 50.
 * RoleButton derives from it, and CustomImageButton uses it as a tap overlay.
 */
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class HyperlinkButton : SharelinkButtonBase
    {
        public HyperlinkButton()
        {
            BackgroundColor = Color.Transparent;
            BorderColor = Color.Transparent;
            BorderWidth = 0;
            WidthRequest = 150;
            HeightRequest = 50;
        }
    }
}
