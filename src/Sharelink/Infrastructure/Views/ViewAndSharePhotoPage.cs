/*
 * Shows a picked or captured photo full-screen in a ZoomImage and lets the user retake or reselect
 * it, or share it through the view model's SharePhotoCommand. The page owns a TakePhotoViewModel,
 * binds to it, and reacts to two of its events. Property changes push or remove an upload progress
 * popup and refresh the image. Stream events pop the page on connect; on lack of space or on
 * disconnection they show a message, remove the popup and pop the page. Handlers are attached when
 * the page appears and detached when it disappears, and the view model is disposed at that point.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Sharelink.Plugin.Media;
using Sharelink.Plugin.Abstractions.Media;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Sharelink.Infrastructure.Views.Controls;
using System.ComponentModel;
using Sharelink.Plugin.Utility;
using Lanterex.Platform;


namespace Sharelink.Infrastructure.Views
{
    public partial class ViewAndSharePhotoPage : BaseContentPage
    {
        /// <summary>
        /// One-second pause. It is used before popping after a connect, twice (once off and once on
        /// the UI thread) before teardown after a space or disconnect event, and once before the
        /// popup is removed when the upload dialog is hidden.
        /// </summary>
        const int CONNECTION_CHECKING_WAITING_TIME_MILLISECONDS = 1000;
        const bool EXIT_TO_SHARING_OPTIONS_PAGE_AFTER_SUBMITTING_FILE = true;
        ZoomImage zoomImage;
        TakePhotoViewModel Vm;
        PopupBusyProgressBarPage BusyPage;
        readonly MediaActionType MediaAction;
        readonly IDiscoveredDeviceViewModel EvratecDevice;
        Boolean useCloud;

        /// <summary>
        /// Order matters here. Vm must exist before the busy page is built from it, and Initialize
        /// must create zoomImage before UpdateImage assigns its Source.
        /// </summary>
        public ViewAndSharePhotoPage(MediaActionType mat, MediaFile media, IShareableViewModel shareable, Boolean fromCloud = false) : base(false)
        {
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");

            // Only iOS devices that report exactly this model string get a black background and
            // safe-area layout; every other device keeps the defaults.
            if (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
            {
                if (CrossDevice.Current.Info.Model.Equals("iPhone X/Xs/Xsm/Xr"))
                {
                    BackgroundColor = Color.Black;
                    this.On<iOS>().SetUseSafeArea(true);
                }
            }

            this.EvratecDevice = shareable.DiscoveredDevice;

            useCloud = fromCloud;
            this.MediaAction = mat;
            Vm = new TakePhotoViewModel(shareable);
            this.BindingContext = Vm;
            // OnAppearing removes and then re-adds this same handler, so it stays attached only
            // once even though it is first added here.
            Vm.StreamChanged += Vm_StreamChanged;

            CreateUploadProgressPage();

            Initialize();

            Vm.LastImageFile = media;
            // The returned Task is not awaited, so when media is null the page pops itself
            // asynchronously after construction.
            UpdateImage();
        }

        /// <summary>
        /// Builds the progress popup only when none exists. The stream handlers set BusyPage to
        /// null after removing it, so the next upload gets a fresh one. The dictionary maps each
        /// named view model property to the progress bar or label property it drives.
        /// </summary>
        void CreateUploadProgressPage()
        {
            if (this.BusyPage != null) return;
            BusyPage = new PopupBusyProgressBarPage(Vm, null, null, null, new System.Collections.Generic.Dictionary<string, BindableProperty>
            {
                { nameof(Vm.Progress), ProgressBar.ProgressProperty },
                { nameof(Vm.BytesSent), Label.TextProperty },
                { nameof(Vm.TotalBytesToReceive), Label.TextProperty },
                { nameof(Vm.TotalBytesToSend), Label.TextProperty },
                { nameof(Vm.ChunkSize), Label.TextProperty },
                { nameof(Vm.FileName), Label.TextProperty },
            });
        }

        /// <summary>
        /// Runs as async void, so the awaits in each branch finish after the event raiser has
        /// returned. UI work is marshalled through ExecuteOnUIThread.
        /// </summary>
        private async void Vm_StreamChanged(object sender, Data.Abstractions.IStreamChangedEventArg e)
        {
            if (e.Action == Data.Abstractions.Enums.StreamAction.StreamConnected)
            {
                // On a connect, the page is popped from the main page's navigation stack after one
                // second.
                await Task.Delay(CONNECTION_CHECKING_WAITING_TIME_MILLISECONDS);
                CrossUtility.Current.ExecuteOnUIThread(async () =>
                {
                    await NAV.PopAsync(true);
                });
            }
            else if (e.Action == Data.Abstractions.Enums.StreamAction.NotEnoughSpace)
            {
                CrossUtility.Current.ExecuteOnUIThread(() =>
                {
                    CrossUtility.Current.ShowMessageBox("Space Available Exceeded", "The file you are attempting to share exceeds the space available on ShareLink Pro.", "", "");
                });
                // The popup is removed about two seconds after the message appears: one delay
                // happens here and a second one inside the UI-thread callback.
                await Task.Delay(CONNECTION_CHECKING_WAITING_TIME_MILLISECONDS);
                CrossUtility.Current.ExecuteOnUIThread(async () =>
                {
                    await Task.Delay(CONNECTION_CHECKING_WAITING_TIME_MILLISECONDS);
                    await Toolkit.Services.NavigationService.RemovePopupPageAsync(NAV, BusyPage);
                    await NAV.PopAsync(true);
                    BusyPage = null;
                });
            }
            else if (e.Action == Data.Abstractions.Enums.StreamAction.StreamDisconnected)
            {
                try
                {
                    CrossUtility.Current.ExecuteOnUIThread(() =>
                    {
                        // Cancels any upload before reporting the lost connection. Teardown then
                        // follows with the same two-step delay as the space case.
                        Vm?.CancelUploadCommand.Execute(null);
                        CrossUtility.Current.ShowMessageBox(Data.Abstractions.Message.LostConnectionTitle, Data.Abstractions.Message.YouHaveBeenDisconnected, "", "");
                    });
                    await Task.Delay(CONNECTION_CHECKING_WAITING_TIME_MILLISECONDS);
                    CrossUtility.Current.ExecuteOnUIThread(async () =>
                    {
                        await Task.Delay(CONNECTION_CHECKING_WAITING_TIME_MILLISECONDS);
                        await Toolkit.Services.NavigationService.RemovePopupPageAsync(NAV, BusyPage);
                        await NAV.PopAsync(true);
                        BusyPage = null;
                    });
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Builds the whole UI in code: an AbsoluteLayout in which the image covers the full area
        /// and a button bar is laid over its bottom edge.
        /// </summary>
        void Initialize()
        {
            zoomImage = new ZoomImage
            {
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
            };
            AbsoluteLayout.SetLayoutFlags(zoomImage, AbsoluteLayoutFlags.All);
            // Proportional bounds (0,0,1,1) together with AbsoluteLayoutFlags.All make the image
            // fill the whole layout at any size.
            AbsoluteLayout.SetLayoutBounds(zoomImage, new Rectangle(0, 0, 1, 1));

            // The text reads RETAKE when the page was opened for a taken picture and RESELECT
            // otherwise.
            var retakeButton = new HyperlinkButton
            {
                TextColor = Color.White,
                Text = (MediaAction == MediaActionType.TakePicture)? "Retake".ToUpper(): "Reselect".ToUpper(),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            };

            retakeButton.Clicked += async (s, e) => await PickOrTakePhotoOrVideo();

            var shareButton = new HyperlinkButton
            {
                TextColor = Color.White,
                Text = "Share".ToUpper(),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                IsEnabled = true,
            };

            // Share has no click handler. Its command is bound by name to SharePhotoCommand on the
            // BindingContext, which is Vm.
            shareButton.SetBinding(Button.CommandProperty, "SharePhotoCommand", Xamarin.Forms.BindingMode.Default, null, null);

            var layoutGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Black
            };

            // Columns are Auto, Star, Auto: the star column takes all leftover width, which pushes
            // the two buttons to the left and right edges.
            layoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            layoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            layoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // This is the same Grid instance as layoutGrid, not a copy.
            var buttonsLayoutGrid = layoutGrid;
            AbsoluteLayout.SetLayoutFlags(buttonsLayoutGrid, AbsoluteLayoutFlags.All);
            // With all flags proportional, y=1 anchors the bar to the bottom and a height of .07
            // gives 7% of the layout height. For example, an 800-unit-tall layout gets a 56-unit
            // bar at its bottom edge.
            AbsoluteLayout.SetLayoutBounds(buttonsLayoutGrid, new Rectangle(0, 1, 1, .07));
            buttonsLayoutGrid.Children.Add(retakeButton, 0, 0);
            buttonsLayoutGrid.Children.Add(shareButton, 2, 0);

            var layout = new AbsoluteLayout
            {
                BackgroundColor = Color.Black,
                Padding = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // The image is added before the bar, so the bar is drawn on top of it.
            layout.Children.Add(zoomImage);
            layout.Children.Add(buttonsLayoutGrid);

            this.Content = layout;
        }

        /// <summary>
        /// Removes the busy popup through NAV and drops the reference; a failure is logged, not
        /// rethrown. Because this is async void, callers such as OnAppearing do not wait for it to
        /// finish.
        /// </summary>
        protected override async void CleanUp()
        {
            try
            {
                await NAV.RemovePopupPageAsync(BusyPage);
                BusyPage = null;
            }
            catch (Exception ex)
            {
                CrossUtility.Current.DebugLogger.Error(ex, nameof(CleanUp));
            }
        }

        async Task UpdateImage()
        {
            // With no file there is nothing to show, so the page pops itself instead.
            if (Vm.LastImageFile == null)
            {
                CrossUtility.Current.DebugLogger.Trace(Data.Abstractions.Enums.LogLevel.Info, "LastImageFile is null!!");
                await this.Navigation.PopAsync(true);
                return;
            }

            ImageSource source = null;

            // The factory runs each time the source loads. It opens a new preview stream from
            // whatever LastImageFile is at that moment, not a stream captured now.
            source = ImageSource.FromStream(
                () =>
            {
                return Vm.LastImageFile.GetPreviewStream();
            });

            zoomImage.Source = source;

            CrossUtility.Current.DebugLogger.Trace(Data.Abstractions.Enums.LogLevel.Info, $"LastImageFile {Vm.LastImageFile.Path} {Vm.LastImageFile.Size}");

            await Task.Delay(1);
        }

        /// <summary>
        /// Uses the navigation of the application's main page, not this page's own Navigation
        /// property; popups and most pops go through it.
        /// </summary>
        protected INavigation NAV => Xamarin.Forms.Application.Current.MainPage.Navigation;

        protected override async void OnAppearing()
        {
            base.OnAppearing();


            if (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
            {
                if (CrossDevice.Current.Info.Model.Equals("iPhone X/Xs/Xsm/Xr"))
                {
                    var safeAreaPadding = this.On<iOS>().SafeAreaInsets();
                    // Keeps the system's top and side insets but fixes the bottom inset at 23 on
                    // those models.
                    safeAreaPadding.Bottom = 23;
                    Padding = safeAreaPadding;
                }
            }

            if (this.Vm != null)
            {
                // Added on each appearance and paired with the removal in OnDisappearing.
                this.Vm.PropertyChanged += Vm_PropertyChanged;

                // A missing or disposed file leaves nothing to show, so the popup is cleaned up
                // and the page popped. The early return skips the stream subscription and socket
                // events below.
                if (this.Vm.LastImageFile == null || this.Vm.LastImageFile.IsDisposed)
                {
                    CleanUp();

                    try
                    {
                        await NAV.PopAsync(true);
                    }
                    catch (Exception ex)
                    {
                        CrossUtility.Current.DebugLogger.Error(ex, nameof(OnAppearing));
                    }
                    return;
                }
                else
                {
                    try
                    {
                        // For example, a Path of /media/IMG_01.jpg gives the title IMG_01.jpg. An
                        // error from a bad path is logged and the title is left unchanged.
                        var t = Path.GetFileName(this.Vm.LastImageFile.Path);
                        Title = t;
                    }
                    catch (Exception ex)
                    {
                        CrossUtility.Current.DebugLogger.Error(ex, nameof(OnAppearing));
                    }
                }
                // Removing and then adding keeps exactly one StreamChanged subscription, because
                // the constructor already added it and OnDisappearing removes it.
                this.Vm.StreamChanged -= Vm_StreamChanged;
                this.Vm.StreamChanged += Vm_StreamChanged;
                this.Vm.SubscribeToSocketEvents();
            }
        }

        /// <summary>
        /// Drives the progress popup from IsUploadProgressDialogVisible. When it is true, the popup
        /// is built if needed and pushed. When it is false, the handler waits one second, removes
        /// the popup and pops this page. BusyPage is kept here, so CreateUploadProgressPage reuses
        /// it next time. A LastImageFile change reloads the image instead.
        /// </summary>
        private async void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (String.Compare(e.PropertyName, nameof(TakePhotoViewModel.IsUploadProgressDialogVisible)) == 0)
            {
                if (Vm.IsUploadProgressDialogVisible)
                {
                    CreateUploadProgressPage();
                    await Toolkit.Services.NavigationService.PushPopupAsync(NAV, BusyPage);
                }
                else
                {
                    await Task.Delay(CONNECTION_CHECKING_WAITING_TIME_MILLISECONDS);
                    await Toolkit.Services.NavigationService.RemovePopupPageAsync(NAV, BusyPage);
                    await this.Navigation.PopAsync();
                }
            }
            else if (String.Compare(e.PropertyName, nameof(TakePhotoViewModel.LastImageFile)) == 0)
            {
                await UpdateImage();
            }
        }


        /// <summary>
        /// Detaches both handlers before disposal, so no event reaches the page while the view
        /// model is torn down. On Android the disposal waits 2.5 seconds first; any error is
        /// logged.
        /// </summary>
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            try
            {
                if (this.Vm != null)
                {
                    this.Vm.PropertyChanged -= Vm_PropertyChanged;
                    this.Vm.StreamChanged -= Vm_StreamChanged;
                    if (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.Android)
                        await Task.Delay(2500);
                    await Vm.Dispose();
                }
            }
            catch (Exception ex)
            {
                CrossUtility.Current.DebugLogger.Error(ex, nameof(OnDisappearing));
            }
        }
    }
}
