/*
 * Hosts the onboarding Carousel as a full-screen page without a navigation bar or back button,
 * with a CarouselOnboardingViewModel as its binding context. The constructor must create the view
 * model before reading Carousel, because the Carousel getter reads ViewModel.Pages and the skip
 * and back commands. On later runs on one iOS model the page gets a dark background and safe-area
 * handling, and the top inset is replaced each time the page appears.
 */
using System;
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Sharelink.Infrastructure.Views.Converters;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Page = Xamarin.Forms.Page;
using NavigationPage = Xamarin.Forms.NavigationPage;
using iOS = Xamarin.Forms.PlatformConfiguration.iOS;

namespace Sharelink.Infrastructure.Views.Onboarding
{
    public class OnboardingPage : ContentPage
    {
        private Carousel carousel;
        private Sharelink.Infrastructure.ViewModels.CarouselOnboardingViewModel ViewModel;

        public OnboardingPage()
        {
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            if (Data.Abstractions.Settings.Current.FirstRun == false)
            {
                if (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.iOS) {
                    var Model = CrossDevice.Current.Info.Model;
                    if (Model.Equals("iPhone X/Xs/Xsm/Xr"))
                    {
                        BackgroundColor = Color.FromHex("#1F282E");
                        this.On<iOS>().SetUseSafeArea(true);
                    }
                }
            }

            Padding = 0;

            ViewModel = new Sharelink.Infrastructure.ViewModels.CarouselOnboardingViewModel();
            BindingContext = ViewModel;
            Content = Carousel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Data.Abstractions.Settings.Current.FirstRun == false)
            {
                if (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.iOS) {
                    var Model = CrossDevice.Current.Info.Model;
                    if (Model.Equals("iPhone X/Xs/Xsm/Xr"))
                    {
                        // Keeps the platform's safe-area insets for the sides and bottom but sets
                        // the top to 23, applied again on every appearance.
                        var padding = this.On<iOS>().SafeAreaInsets();
                        padding.Top = 23;
                        Padding = padding;
                    }
                }
            }
        }

        protected Carousel Carousel
        {
            get
            {
                if (carousel == null)
                {
                    carousel = new Carousel();
                    // The page count is read once here, so the template selector gets the number
                    // of pages present when the carousel is first built.
                    carousel.ItemTemplate = new BoardDataTemplateSelector(ViewModel.Pages.Count, ViewModel.SkipCommand, ViewModel.BackCommand);
                    carousel.SetBinding(Carousel.ItemsSourceProperty, "Pages");
                    // Carousel's SelectedPosition defaults to TwoWay, so swipes reach the view
                    // model and view-model changes move the carousel.
                    carousel.SetBinding(Carousel.SelectedPositionProperty, "SelectedPosition");
                    carousel.SetBinding(Carousel.DotColorProperty, new Binding()
                    {
                        Path = "DotColorHex",
                        Converter = new StringToColorValueConverter()
                    });
                }
                return carousel;
            }
        }
    }
}
