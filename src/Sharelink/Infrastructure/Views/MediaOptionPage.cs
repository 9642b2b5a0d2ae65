/*
 * Hosts the media option screen for one discovered device. It hides the navigation bar, picks a
 * background colour by iPhone model, and fills the page with a content grid bound to a new view
 * model built for that device. Each time the page appears, it pauses discovery, closes any popup,
 * refreshes the image badge count and removes the busy popup. On the first appearance only, it
 * also replays pending publications for the connection and then shows a toast for the device.
 * Connection status changes also close any open popup before the base page handles them.
 */
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Rg.Plugins.Popup.Pages;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Plugin.Utility;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace Sharelink.Infrastructure.Views
{
    public class MediaOptionPage : BaseContentPage
    {
        /// <summary>
        /// One view model serves as both the BindingContext and the content grid's source.
        /// </summary>
        private readonly MediaOptionPageViewModel Vm;

        public MediaOptionPage(IDiscoveredDeviceViewModel device) : base(false)
        {
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");

            if (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.iPhone)
            {
                // This is an exact string match on the model name; other iPhones get the plain
                // PrimaryDark background.
                if (CrossDevice.Current.Info.Model.Equals("iPhone X/Xs/Xsm/Xr"))
                {
                    BackgroundColor = SharelinkApp.GetColor("PrimaryDarkNavigationHeader");
                    this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
                }
                else
                {
                    BackgroundColor = SharelinkApp.GetColor("PrimaryDark");
                }
            }
            else
            {
                BackgroundColor = SharelinkApp.GetColor("PrimaryDark"); ;
            }

            Vm = new MediaOptionPageViewModel(device);
            BindingContext = Vm;
            Content = new MediaOptionViewGrid(Vm);
        }


        private IDiscoveryViewModel Discovery
        {
            get { return Sharelink.Infrastructure.ViewModels.Locator.Current.Discovery; }
        }



        protected override void OnConnectionStatus(ConnectionClosedIdentity status)
        {
            CloseAnyPopup();
            base.OnConnectionStatus(status);
        }

        private void CloseAnyPopup()
        {
            // The flag is cleared at once, before the pop is queued, so a second call made before
            // the pop runs does nothing.
            if (Vm.IsPopupBeingDisplayed)
            {
                Vm.IsPopupBeingDisplayed = false;
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // This runs on the main thread, and any failure is logged instead of being
                        // thrown back into the lifecycle method.
                        await NavigationService.PopAllPopupAsync();
                    }
                    catch (Exception ex)
                    {
                        CrossUtility.Current.DebugLogger.Error(ex);
                    }

                });
            }
        }
        protected override void CleanUp()
        {
            base.CleanUp();
        }

        protected override void OnDisappearing()
        {
            this.Vm.OnDisappearing();           // if we leave this page we do not need the discovery running, well its still listening but not broadcasting
            base.OnDisappearing();
        }
        protected override async void OnAppearing()
        {
            Locator.Current.Discovery.Pause();

            CloseAnyPopup();

            Vm.OnAppearing();
            base.OnAppearing();// this loads the external commands for this page (see lifecycle).
          
            if (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.iPhone && CrossDevice.Current.Info.Model.Equals("iPhone X/Xs/Xsm/Xr"))
            {
                // Starts from the safe-area insets, keeps their left and right values, and
                // replaces top and bottom with fixed values of 23 and 20.
                var borders = this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
                borders.Top = 23;
                borders.Bottom = 20;
                Padding = borders;
            }
            UpdateImageOrVideoBadgeText();

            // The busy popup is removed on every appearance, before the first-load guard.
            if (SharelinkApp.BusyPage != null)
                await NavigationService.RemovePopupPageAsync(SharelinkApp.BusyPage); // remove busyindicator popup

            // IsViewLoaded stays true on the view model, so the steps below run only on the first
            // appearance.
            if (Vm.IsViewLoaded)
                return;

            Vm.IsViewLoaded = true;

            //launch the browser if request for share content comes in this the only  visible page.
            var pubs = MessageCenter.Message.GetPublications(Vm.ConnectionID);
            foreach (var p in pubs)
            {
               await  Vm.SendMessage(p);
            }


            // The callback returns false, so the timer fires once: immediately on iPhone and after
            // 0.25 s elsewhere. It then pushes a toast for the first tab's discovered device.
            var delay = CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iPhone ? 0 : 0.25;
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(delay), () =>
            {
                // this is where we need to recover from  wake up if in sleep mode or transition to this page from another page
                Device.BeginInvokeOnMainThread(async () =>
                {
                   await NavigationService.PushPopupAsync(new PopupToastPage(this.Vm.TabCollection.FirstOrDefault().DiscoveredDevice));
                });

                return false;
            });

        }

        /// <summary>
        /// On iPhone only, sets the image option's count to the video count plus the album count.
        /// If the Share tab or any of the three options is missing, the resulting exception is
        /// caught and logged and no count is set.
        /// </summary>
        private void UpdateImageOrVideoBadgeText()
        {
            if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iPhone)
            {
                try
                {
                    var shareContentViewModel = this.Vm.TabCollection.Where(s => s.MediaTabOptionId == MediaTabOptionType.Share).FirstOrDefault() as IShareContentTabViewModel;
                    var image = shareContentViewModel.ShareOptions.Where(s => s.ShareableType == ShareActionType.Group_Image).FirstOrDefault() as IFilesViewModel;
                    var video = shareContentViewModel.ShareOptions.Where(s => s.ShareableType == ShareActionType.Group_Video).FirstOrDefault() as IFilesViewModel;
                    var album = shareContentViewModel.ShareOptions.Where(s => s.ShareableType == ShareActionType.Group_Album).FirstOrDefault() as IFilesViewModel;
                    image.SetCount(video.Count + album.Count);
                }
                catch (Exception ex)
                {
                    CrossUtility.Current.DebugLogger.Error(ex);
                }
            }
        }
    }
}
