/*
 * A borderless, transparent tab button whose font size is chosen from the smaller screen
 * dimension, starting from a cached platform default for labels.
 */
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Plugin;
using Sharelink.Plugin.Abstractions;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    public class MediaOptionTabButton : BadgeButtonBase
    {
        public int index;

        /// <summary>
        /// Static, so the default label size is read once and then shared by all instances; 0 means
        /// it has not been read yet.
        /// </summary>
        static double _tabLabelDefaultFontSize = 0;
        public MediaOptionTabButton()
        {
            CornerRadius = 0;

            BorderWidth = 0;
            BorderColor = Color.Transparent;
            TextColor = Color.White;
            BackgroundColor = Color.Transparent;
            VerticalOptions = LayoutOptions.CenterAndExpand;
            HorizontalOptions = LayoutOptions.CenterAndExpand;

            FontSize = GetFontSize();
            FontAttributes = FontAttributes.None;
            FontFamily = "OpenSans-Regular";
        }

        private double GetFontSize()
        {
            double result = 10;

            var widthInPixels = CrossDisplay.Current.SmallerScreenDimensionInDip;
            if (_tabLabelDefaultFontSize == 0)
            {
                _tabLabelDefaultFontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label));
            }



            // Widths from 321 to 900 all use the default size. Widths above 900 match no branch
            // and keep 10; for example, 1024 gives 10 whatever the default is.
            if (widthInPixels > 768 && widthInPixels <= 900) 
            {
                result = _tabLabelDefaultFontSize; 
            }
            else if (widthInPixels > 600 && widthInPixels <= 768)
            {
                result = _tabLabelDefaultFontSize; 
            }
            else if (widthInPixels > 360 && widthInPixels <= 600)
            {
                result = _tabLabelDefaultFontSize; 
            }
            else if (widthInPixels > 320 && widthInPixels <= 360) 
            {
                result = _tabLabelDefaultFontSize;
            }
            else if (widthInPixels <= 320)
            {
                // At 320 or below, the default is capped at 10.
                if (_tabLabelDefaultFontSize > 10)
                {
                    result = 10;
                }
                else
                {
                    result = _tabLabelDefaultFontSize;
                }
            }
 
            return result;
        }
    }
}
