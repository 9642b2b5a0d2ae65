/*
 * Builds the frame shared by these pages: a header strip with a close control and a tappable
 * title, stacked over a body supplied by the subclass, with the stock navigation bar hidden. The
 * constructor stores the view model as Vm and as BindingContext, then reads the lazily built
 * TopView and BottomView properties. So subclass overrides of BottomView, TopView, TitleLabel,
 * CloseImageSource and GetTitleLabelBackgroundColor run before any subclass constructor body. Both
 * the close button and the title pop the main page's navigation stack.
 */
using Lanterex.Platform;
using Sharelink.Infrastructure.Views.Controls;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Sharelink.Infrastructure.Views
{
    public abstract class ContentPageBase<T>: BaseContentPage
    {
        /// <summary>
        /// Cached header; because it is protected, a subclass that overrides TopView can store its
        /// own header here.
        /// </summary>
        protected ContentView _topView;
        private Image _closeImage;
        private SharelinkImageButton _closeButton;
        private SharelinkLabel _titleLabel;

        /// <summary>
        /// The constructor reads this three times, so it must return the same instance each time,
        /// or the layout bounds land on a view that was never added.
        /// </summary>
        protected abstract View BottomView { get; }

        protected T Vm { get; set; }

        protected ContentPageBase(T viewModel, bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
        {
            Vm = viewModel;
            // LicensePageBase passes null here, which leaves BindingContext null for those pages.
            BindingContext = viewModel;

            // The page draws its own header in TopView, so the navigation bar and its back button
            // are turned off.
            Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

            // Only a device whose reported model string equals this exact text gets the
            // header-colored page background and safe-area handling; OnAppearing applies the
            // matching padding.
            if (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.iOS &&
                CrossDevice.Current.Info.Model.Equals("iPhone X/Xs/Xsm/Xr"))
            {
                this.BackgroundColor = SharelinkApp.GetColor("PrimaryDarkNavigationHeader");
                this.On<iOS>().SetUseSafeArea(true);
            }

            var mainLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { TopView, BottomView }
            };
            
            Content = mainLayout;
            
            // Proportional bounds give the header the top tenth of the page. With Y at 1 the body
            // is bottom-aligned: on an 800-unit-tall page it is 720 high and starts at (800 - 720)
            // × 1 = 80, directly under the header.
            AbsoluteLayout.SetLayoutBounds(TopView,        new Rectangle(0, 0, 1, 0.1));
            AbsoluteLayout.SetLayoutFlags(TopView,  AbsoluteLayoutFlags.All);

            AbsoluteLayout.SetLayoutBounds(BottomView,        new Rectangle(0, 1, 1, 0.9));
            AbsoluteLayout.SetLayoutFlags(BottomView,         AbsoluteLayoutFlags.All);
        }

        /// <summary>
        /// Read once, when CloseImage is first built during construction; subclasses override it to
        /// swap the icon.
        /// </summary>
        protected virtual string CloseImageSource
        {
            get
            {
                return "icn_menu_xCancel_FFFFFF.png";
            }
        }

        private Image CloseImage
        {
            get
            {
                if (_closeImage == null)
                {
                    _closeImage = new Image
                    {
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        WidthRequest = SharelinkApp.Size.GetSize(new List<double>() { 40, 40, 32, 32 }),
                        HeightRequest = SharelinkApp.Size.GetSize(new List<double>() { 40, 40, 32, 32 }),
                        Aspect = Aspect.AspectFit,
                        Source = CloseImageSource
                    };
                }

                return _closeImage;
            }
        }

        protected SharelinkImageButton CloseButton
        {
            get
            {
                if (_closeButton == null)
                {
                    // A transparent, image-less button laid over CloseImage with identical bounds,
                    // so the tap target covers the icon.
                    _closeButton = new SharelinkImageButton(string.Empty)
                    {
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };

                    // Pops the top page of Application.Current.MainPage's navigation stack.
                    _closeButton.Clicked += async (s, e) =>
                    {
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
                    };
                }

                return _closeButton;
            }
        }

        /// <summary>
        /// Overridable; LicensePageBase calls this getter and then sets the text. Tapping the title
        /// pops the navigation stack, just like the close button.
        /// </summary>
        protected virtual SharelinkLabel TitleLabel
        {
            get
            {
                if (_titleLabel == null)
                {
                    var tapGestureRecognizer = new TapGestureRecognizer();

                    tapGestureRecognizer.Tapped += async (object s, EventArgs e) =>
                    {
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
                    };

                    _titleLabel = SharelinkApp.Labels.GetLabel("Title", Color.White, FontAttributes.None, 20.0, null);
                    _titleLabel.BackgroundColor = GetTitleLabelBackgroundColor();
                    _titleLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    _titleLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                    _titleLabel.GestureRecognizers.Add(tapGestureRecognizer);
                }

                return _titleLabel;
            }
        }

        protected virtual Color GetTitleLabelBackgroundColor()
        {
            return SharelinkApp.GetColor("PrimaryDarkNavigationHeader");
        }

        protected virtual ContentView TopView
        {
            get
            {
                if (_topView == null)
                {
                    var absoluteLayout = new AbsoluteLayout();

                    // The close image and button share the same bounds, and the button is added
                    // last so it sits on top. Proportional X places a child at (parentWidth -
                    // childWidth) × X. At a width of 1000 the close area spans 40 to 240, and the
                    // title (X 0.4, width 0.4) spans 240 to 640.
                    absoluteLayout.Children.Add(CloseImage, new Rectangle(0.05, 0.0, 0.2, 1.0), AbsoluteLayoutFlags.All);
                    absoluteLayout.Children.Add(CloseButton, new Rectangle(0.05, 0.0, 0.2, 1.0), AbsoluteLayoutFlags.All);
                    absoluteLayout.Children.Add(TitleLabel, new Rectangle(0.4, 0.0, 0.4, 1.0), AbsoluteLayoutFlags.All);

                    absoluteLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                    absoluteLayout.VerticalOptions = LayoutOptions.Fill;

                    _topView = new ContentView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Fill,
                        BackgroundColor = SharelinkApp.GetColor("PrimaryDarkNavigationHeader"),
                        Content = absoluteLayout
                    };
                }

                return _topView;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.iOS &&
                (CrossDevice.Current.Info.Model.Equals("iPhone X/Xs/Xsm/Xr")))
            {
                // Keeps the platform's left and right safe-area insets but forces a top inset of
                // 23 and no bottom inset; this is reapplied on each appearance.
                Thickness safeArea = On<iOS>().SafeAreaInsets();
                safeArea.Top = 23;
                safeArea.Bottom = 0;
                this.Padding = safeArea;
            }
        }
    }
}
