/*
 * Square keypad key that fills its cell. It has a thin, light-grey rounded border and dark-grey
 * text on white, and takes its font size and its equal height and width from the app's font and
 * size helpers.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class KeypadButton : SharelinkButtonBase
    {
        public KeypadButton()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            BorderWidth = 1;
            BorderColor = Color.LightGray;
            TextColor = Color.DarkGray;
            BackgroundColor = Color.White;
            CornerRadius = 5;
            // Two named sizes, Medium and Large, are passed to SharelinkApp.Font.GetNamedSize for
            // Button.
            FontSize = SharelinkApp.Font.GetNamedSize(typeof(Button),NamedSize.Medium,NamedSize.Large) ;
            HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 100, 100, 55, 55 });
            WidthRequest = SharelinkApp.Size.GetSize(new List<double> { 100, 100, 55, 55 });
        }
    }
}
