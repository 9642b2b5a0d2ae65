/*
 * Base for moderator pages that colors the title background and the top view black and supplies
 * its own close image. On iOS, when the device model string equals one exact value, the
 * constructor sets the page background and turns on the safe area. OnAppearing then replaces the
 * safe-area padding with a fixed top and a zero bottom.
 */
using System;
using Xamarin.Forms;
using XamarinPlatform = Xamarin.Forms.PlatformConfiguration;
using iOSPlatformSpecific = Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;

namespace Sharelink.Infrastructure.Views
{
    public abstract class ModeratorContentPageBase <T> : ContentPageBase<T>
    {
        /// <summary>
        /// The model check is an exact string comparison, so any other model string skips both
        /// adjustments.
        /// </summary>
        protected ModeratorContentPageBase(T viewModel,bool isFromDiscoveryPage = false) : base(viewModel,isFromDiscoveryPage) 
        {
            if (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
            {
                if (CrossDevice.Current.Info.Model.Equals("iPhone X/Xs/Xsm/Xr"))
                {

                    BackgroundColor = GetTitleLabelBackgroundColor();
                    iOSPlatformSpecific.Page.SetUseSafeArea(On<XamarinPlatform.iOS>(), true);
                }
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
            {
                if (CrossDevice.Current.Info.Model.Equals("iPhone X/Xs/Xsm/Xr"))
                {


                    // Only the top and bottom of the insets are replaced; the left and right
                    // insets are kept. For example, insets of (0, 44, 0, 34) give a padding of (0,
                    // 23, 0, 0).
                    Thickness iphoneXThickness = iOSPlatformSpecific.Page.SafeAreaInsets(On<XamarinPlatform.iOS>());

                    iphoneXThickness.Top = 23;
                    iphoneXThickness.Bottom = 0;
                    Padding = iphoneXThickness;
                }
            }
        }

        protected override ContentView TopView
        {
            get
            {
                // The base view is fetched and recolored once, then cached in _topView for later
                // reads.
                if (_topView == null)
                {
                    _topView = base.TopView;
                    _topView.BackgroundColor = GetTitleLabelBackgroundColor();
                }
                return _topView;
            }

        }


        protected override string CloseImageSource
        {
            get
            {
                return "icn_menu_caret_FFFFFF.png";
            }
        }


        /// <summary>
        /// The same black is used for the top view and for the constructor's page background.
        /// </summary>
        protected override Color GetTitleLabelBackgroundColor()
        {
            return Color.Black;

        }

    }
}
