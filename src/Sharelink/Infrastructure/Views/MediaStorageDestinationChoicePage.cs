/*
 * Shows a page with two stacked buttons, one for the view model's cloud-file share option and one
 * for its local-file share option, each of which lets the user pick a photo and open it for
 * sharing. The constructor binds the page to the share-tab view model and assigns MainContents,
 * which builds the grid and, through the button properties, creates each button on first access. A
 * click casts the button's binding context to IFilesViewModel, checks that it can share a stream,
 * picks a photo, shows a busy popup, pushes ViewAndSharePhotoPage and then pops all popups. The
 * photos path also checks permissions first and pushes on the main page's navigation.
 */
using Lanterex.Forms.Controls;
using ImageButton = Lanterex.Forms.Controls.ImageButton;
using System;
using System.Collections.Generic;
using System.Linq;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Toolkit.Services;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Sharelink.Data.Abstractions;
using Sharelink.Plugin.Media;
using Sharelink.Plugin.Abstractions.Media;
using Sharelink.Plugin;

namespace Sharelink.Infrastructure.Views
{
    public class MediaStorageDestinationChoicePage : BaseContentPage
    {
        ImageButton _shareCloudButton2;
        ImageButton _photosButton2;

        Grid _mainContents;

        /// <summary>
        /// Share-tab view model: it supplies ShareOptions for both buttons, backs the Title binding
        /// and is handed to every busy popup.
        /// </summary>
        readonly IShareContentTabViewModel Vm;

        /// <summary>
        /// Content is assigned last, and reading MainContents there builds the grid and both
        /// buttons against the already-set view model.
        /// </summary>
        public MediaStorageDestinationChoicePage(IDiscoveredDeviceViewModel d, IShareContentTabViewModel p) : base(false)
        {
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");
            BackgroundColor = SharelinkApp.GetColor("PrimaryDark");
            NavigationPage.SetBackButtonTitle(this, "");
            Vm = p;
            BindingContext = Vm;

            SetBinding(Page.TitleProperty, new Binding("Title"));

            Content = MainContents;
        }

        ImageButton ShareCloudButton2
        {
            get
            {
                if (_shareCloudButton2 == null)
                {
                    // Takes the first CloudFile option. If there is none, s is null and the button
                    // is built without bindings but still gets a click handler. nameof only yields
                    // the property names, so it works even when s is null.
                    IShareableViewModel s = Vm.ShareOptions.Where(a => a.ShareableType == ShareActionType.CloudFile).FirstOrDefault();

                    _shareCloudButton2 = TabShareView.GetStandardShareButton(s, TabShareView.defaultBadgeSize);
                    if (s != null)
                    {
                        _shareCloudButton2.SetBinding(ImageButton.BadgeTextProperty, nameof(s.BadgeText));
                        _shareCloudButton2.SetBinding(ImageButton.ImageProperty, nameof(s.RowHeaderIcon));
                        _shareCloudButton2.SetBinding(ImageButton.TextProperty, nameof(s.Title));
                    }
                    // The handler is attached once, because this whole block runs only while the
                    // field is still null.
                    _shareCloudButton2.Clicked += OnCloudButtonClicked2;
                }
                return _shareCloudButton2;
            }
        }

        ImageButton PhotosButton2
        {
            get
            {
                if (_photosButton2 == null)
                {
                    // Same pattern as the cloud button, but for the first LocalFile option.
                    IShareableViewModel s = Vm.ShareOptions.Where(a => a.ShareableType == ShareActionType.LocalFile).FirstOrDefault();

                    _photosButton2 = TabShareView.GetStandardShareButton(s, TabShareView.defaultBadgeSize);

                    if (s != null)
                    {
                        _photosButton2.SetBinding(ImageButton.BadgeTextProperty, nameof(s.BadgeText));
                        _photosButton2.SetBinding(ImageButton.ImageProperty, nameof(s.RowHeaderIcon));
                        _photosButton2.SetBinding(ImageButton.TextProperty, nameof(s.Title));
                    }
                    _photosButton2.Clicked += OnPhotosButtonClicked2;
                }
                return _photosButton2;
            }
        }
        Grid MainContents
        {
            get
            {
                if (_mainContents == null)
                {
                    // GetSize chooses one of the four paddings. The grid has one auto column and
                    // two auto rows: row 0 holds the cloud button and row 1 the photos button.
                    _mainContents = new Grid
                    {
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness> { new Thickness(85, 0, 85, 0), new Thickness(75, 0, 75, 0), new Thickness(20, 0, 20, 0), new Thickness(20, 0, 20, 0) }),
                        BackgroundColor = SharelinkApp.GetColor("PrimaryDark"),
                        RowSpacing = 1,
                        ColumnSpacing = 1,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto } },
                        RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Auto } }
                    };


                    _mainContents.Children.Add(ShareCloudButton2, 0, 0);
                    _mainContents.Children.Add(PhotosButton2, 0, 1);
                }
                return _mainContents;
            }
        }
        /// <summary>
        /// Builds a new popup on every read, so each push gets a fresh instance.
        /// </summary>
        protected PopupBusyIndicatorPage BusyPage
        {
            get
            {
                return new PopupBusyIndicatorPage(Vm, new ProgressBusyMessage
                {
                    Text = "Processing request, please wait...",

                });

            }
        }
        /// <summary>
        /// Ends without action when the view model cannot share a stream or the picker returns no
        /// file.
        /// </summary>
        private async void OnCloudButtonClicked2(object sender, EventArgs e)
        {
            var b = sender as ImageButton;
            var swb = b.BindingContext as IFilesViewModel;
            if (!(await swb.CanShareStream()))
            {
                return;
            }

            // The second argument is true here and false in the photos handler, and that same flag
            // is passed on to ViewAndSharePhotoPage.
            var file = await Sharelink.Plugin.Media.CrossMedia.Current.PickPhotoAsync(null, true);

            if (file == null)
                return;

            // The busy popup covers the page push, and all popups are popped only after the push
            // completes.
            await NavigationService.PushPopupAsync(BusyPage);
            await Navigation.PushAsync(new ViewAndSharePhotoPage(MediaActionType.Photos, file, swb, true));
            await NavigationService.PopAllPopupAsync();
        }
        private async void OnPhotosButtonClicked2(object sender, EventArgs e)
        {


            var b = sender as ImageButton;
            var swb = b.BindingContext as IFilesViewModel;
            if (!(await swb.CanShareStream()))
            {
                return;
            }

            // Any status other than Granted ends the handler without picking or showing anything.
            var status = await TabShareView.CheckPermissions();

            if (status == Lanterex.Platform.Abstractions.PermissionStatus.Granted)
            {
                var file = await SharelinkApp.Media.PickPhotoAsync(null, false);

                if (file == null)
                    return;

                await NavigationService.PushPopupAsync(BusyPage);
                // Pushes on the application's main page navigation rather than on this page's own
                // Navigation.
                await Application.Current.MainPage.Navigation.PushAsync(new ViewAndSharePhotoPage(MediaActionType.Photos, file, swb, false));
                await NavigationService.PopAllPopupAsync();
            }


        }



    }
}
