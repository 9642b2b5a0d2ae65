/*
 * Menu option button that fills its cell and requests equal height and width, both resolved from
 * the same four-entry list by SharelinkApp.Size.GetSize.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class MenuOptionButton : SharelinkButtonBase
    {
        public MenuOptionButton()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 125, 125, 60, 60 });
            WidthRequest = SharelinkApp.Size.GetSize(new List<double> { 125, 125, 60, 60 });
        }
    }
}
