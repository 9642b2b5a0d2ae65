/*
 * Full-width bordered button style. It sets its height from a four-entry list resolved by
 * SharelinkApp.Size.GetSize, a platform-dependent corner radius and border width, a transparent
 * border, white regular-weight text and a fixed background colour. Tablets get the Medium named
 * font size for Button, and other idioms get Small.
 */
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class BorderedButton : SharelinkButtonBase
    {
        public BorderedButton()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 80, 80, 50, 50 });
            // Android gets radius 8 and border width 8, and every other platform reported by
            // CrossDeviceInfo gets radius 4 and border width 3.
            CornerRadius = CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android ? 8 : 4;
            BorderWidth = CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android ? 8 : 3;
            BorderColor = Color.Transparent;
            BackgroundColor = Color.FromHex("#48428DDB");
            TextColor = Color.White;

            FontAttributes = FontAttributes.None;
            FontFamily = "OpenSans-Regular";

            FontSize = Device.Idiom == TargetIdiom.Tablet
                        ? Device.GetNamedSize(NamedSize.Medium, typeof(Button))
                        : Device.GetNamedSize(NamedSize.Small, typeof(Button));
        }
    }
}
