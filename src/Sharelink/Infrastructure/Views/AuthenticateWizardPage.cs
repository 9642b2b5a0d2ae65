/*
 * Hosts a modal connect wizard whose body swaps between eight authentication views as the shared
 * connect-wizard view model raises ConnectWizardViewTypeChanged. The page is a 75-unit dark header
 * with a close button and a bound title over a white content area, and every part is built lazily
 * on first access. Each view switch re-binds all views to the model's current device and runs the
 * new view's OnAppearing. While the page is showing, a ConnectionClosedMessage shows an alert and
 * pops the modal, guarded by the shared Settings.Current.HasSessionEndedEventHandledByUI flag so
 * one ended session is handled once.
 */
using System;
using System.Collections.Generic;
using Lanterex.Platform;
using Lanterex.Platform.Messaging;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Infrastructure.Messages;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Plugin.Utility;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace Sharelink.Infrastructure.Views
{
#pragma warning disable 649
    /// <summary>
    /// Wizard page whose middle area always holds one of the AuthenticateView instances kept in
    /// Views.
    /// </summary>
    public class AuthenticateWizardPage : ContentPage
    {
        private Button _closeButton;
        private ContentView _middle;
        private SharelinkLabel _titleLabel;
        private Grid _top;
        private Grid _mainGrid;

        /// <summary>
        /// Lazily created by the Views property; keyed by the int value of ConnectWizardViewType.
        /// </summary>
        Dictionary<int, AuthenticateView> views;
        /// <summary>
        /// The connect-wizard view model from the locator; it supplies the title binding, the close
        /// action, the current device and the page-change event.
        /// </summary>
        IConnectWizardViewModel Vm;

        /// <summary>
        /// Written by GetConnectionStatusDialogTitle as a side effect and read afterwards as the
        /// alert body, so that call must come first.
        /// </summary>
        string _dialogMessage = string.Empty;        

        /// <summary>
        /// The device last pushed to the views through SetBindingContext.
        /// </summary>
        internal IDiscoveredDeviceViewModel ML { get; private set; }

        /// <summary>
        /// Records the device and forwards it to every wizard view; reading Views creates all eight
        /// views if they do not exist yet.
        /// </summary>
        internal void SetBindingContext(IDiscoveredDeviceViewModel d)
        {
            ML = d;

            foreach ( var v in Views.Values )
            {
                v.SetBindingContext(d);
            }
        }

        /// <summary>
        /// Forces the lazy view map to be built and returns its size, which is 8 with the entries
        /// listed below.
        /// </summary>
        internal int InitViews()
        {
            return Views.Count;
        }

        /// <summary>
        /// Built once, on first access, with one instance per wizard step, and each view gets this
        /// page; the same instances are reused on every switch, so a view keeps its state between
        /// visits.
        /// </summary>
        internal Dictionary<int, AuthenticateView> Views
        {
            get
            {
                if ( views == null )
                {
                    // The initial capacity of 10 is only a sizing hint; eight entries are added.
                    views = new Dictionary<int, AuthenticateView>(10)
                                    {
                                        { (int) ConnectWizardViewType.PAGE_BLANK, new AuthenticateBlankPage(this)},
                                        { (int) ConnectWizardViewType.PAGE_ADD_DEVICE, new AuthenticateAddView(this)},
                                        { (int) ConnectWizardViewType.PAGE_ROLE, new AuthenticateRoleView(this)},
                                        { (int) ConnectWizardViewType.PAGE_PASSWORD, new AuthenticatePasswordView(this)},
                                        { (int) ConnectWizardViewType.PAGE_ACCESSCODE, new AuthenticateAccessCodeView(this)},
                                        { (int) ConnectWizardViewType.PAGE_DEVICE_ALREADY_EXISTS, new AuthenticateDeviceAlreadyExistsView(this)},
                                        { (int) ConnectWizardViewType.PAGE_WAITING_FOR_APPROVAL, new AuthenticateApprovalWaitView(this)},
                                        { (int) ConnectWizardViewType.PAGE_CONNECTION_ERROR, new AuthenticateErrorView(this)}
                                    };
                }

                return views;
            }
        }        

        public AuthenticateWizardPage()
        {
            // Vm must be assigned before the event subscription and before Top builds the close
            // button, whose handler calls Vm.
            Vm = ViewModels.Locator.Current.ConnectDeviceService.ConnectWizardVM;
            BindingContext = Vm;
            Vm.ConnectWizardViewTypeChanged += OnWizardPageChanged;

            // The safe-area handling applies only when the Apple device model string equals this
            // exact value; every other device keeps the default layout.
            if ( CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.Apple &&
                 CrossDevice.Current.Info.Model.Equals("iPhone X/Xs/Xsm/Xr") )
            {
                this.BackgroundColor = Color.FromHex("#1F282E");
                iOSPage.SetUseSafeArea(this.On<iOS>(), true);
            }

            // Row 0 holds the header and row 1 the content area, matching the two row definitions
            // of MainGrid.
            MainGrid.Children.Add(Top, 0, 0);
            MainGrid.Children.Add(Middle, 0, 1);
            Content = MainGrid;
        }

        /// <summary>
        /// Two rows: a fixed 75-unit header row and a star row that takes all remaining height for
        /// Middle.
        /// </summary>
        Grid MainGrid
        {
            get
            {
                if ( _mainGrid == null )
                {
                    _mainGrid = new Grid
                    {
                        BackgroundColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        RowSpacing = 0,
                        ColumnSpacing = 0,
                        Padding = 0,
                        RowDefinitions = { new RowDefinition { Height = new GridLength(75, GridUnitType.Absolute) },
                                           new RowDefinition { Height=GridLength.Star } }
                    };
                }

                return _mainGrid;
            }
        }

        /// <summary>
        /// Title text comes from the view model's ConnectWizardTitle property through a binding, so
        /// it changes whenever the model raises a change for that property.
        /// </summary>
        SharelinkLabel TitleLabel
        {
            get
            {
                if ( _titleLabel == null )
                {
                    _titleLabel = SharelinkApp.Labels.GetLabel
                        (string.Empty, Color.White, FontAttributes.None, SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Medium, NamedSize.Large));
                    _titleLabel.Margin = SharelinkApp.Size.GetSize(new List<Thickness> { new Thickness(0, 0, 0, 0), 
                                                                                         new Thickness(0, 0, 0, 0), 
                                                                                         new Thickness(30, 0, 0, 0), 
                                                                                         new Thickness(30, 0, 0, 0) });
                    _titleLabel.VerticalOptions = LayoutOptions.Center;
                    _titleLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    _titleLabel.HorizontalTextAlignment = TextAlignment.Center;
                    _titleLabel.VerticalTextAlignment = TextAlignment.Center;

                    // The binding context is set explicitly to the same connect-wizard model the
                    // page uses, so the binding does not depend on the page's inherited context.
                    _titleLabel.BindingContext = ViewModels.Locator.Current.ConnectDeviceService.ConnectWizardVM;
                    _titleLabel.SetBinding(Label.TextProperty, "ConnectWizardTitle");
                }

                return _titleLabel;
            }
        }

        /// <summary>
        /// Header grid with columns Auto, Star, Auto; the close button sits in column 0.
        /// </summary>
        Grid Top
        {
            get
            {
                if ( _top == null )
                {
                    _top = new Grid
                    {
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        Padding = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.FromHex("#1F282E")
                    };

                    _top.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                    _top.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                    _top.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

                    _top.Children.Add(new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness> { new Thickness(11, 0, 0, 0), 
                                                                                  new Thickness(10, 0, 0, 0), 
                                                                                  new Thickness(6, 0, 0, 0), 
                                                                                  new Thickness(6, 0, 0, 0) }),
                        Children = { CloseButton }
                    }, 0, 0);

                    // With left 0 and right 2 the label spans columns 0 and 1 of row 0, so it
                    // overlaps the close button's column and is centred across that span rather
                    // than only in the star column.
                    _top.Children.Add(TitleLabel, 0, 2, 0, 1);
                }

                return _top;
            }
        }

        ContentView Middle
        {
            get
            {
                if ( _middle == null )
                {
                    _middle = new ContentView
                    {
                        Padding = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.White
                    };
                }

                return _middle;
            }
        }

        /// <summary>
        /// Image-only button; a tap asks the view model to cancel the wizard, and the page itself
        /// does not navigate here.
        /// </summary>
        private Button CloseButton
        {
            get
            {
                if ( _closeButton == null )
                {
                    _closeButton = new Button
                    {
                        Text = string.Empty,
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Image = "icn_menu_xCancel_FFFFFF.png"
                    };

                    _closeButton.Clicked += (s, e) =>
                    {
                        Vm.CancelConnectWizard();
                    };
                }

                return _closeButton;
            }
        }

        /// <summary>
        /// Holds the moderator info from the last ConnectionClosedMessage;
        /// GetConnectionStatusDialogTitle uses it when the status is ClosedByModerator.
        /// </summary>
        private string Mod_Username { get; set; }

        /// <summary>
        /// Handler for ConnectionClosedMessage, registered only between OnAppearing and
        /// OnDisappearing. Mod_Username is stored first because the dialog text built later on the
        /// main thread reads it.
        /// </summary>
        private void OnConnectionClosed(ConnectionClosedMessage conInfo)
        {
            Mod_Username = conInfo.DisconnectedByModeratorInfo;
            var connectionClosedIdentity = conInfo.ConnectStatus;
            // The check runs on the calling thread before dispatch; OnAppearing sets this flag
            // back to false when the page shows again.
            if ( SharelinkApp.Media.IsExternalMediaAppLaunched )  // If this page is not top of navigation
            {                       
                return;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                if ( Settings.Current.HasSessionEndedEventHandledByUI )  // If we already take actions for this session ended event, don't show User alert dialog.
                {                       
                    return;
                }
                // Set before the alert and the pop so that handlers queued during the awaits find
                // it already true.
                Settings.Current.HasSessionEndedEventHandledByUI = true;

                // Only these five statuses show an alert; any other status skips it and goes
                // straight to the pop and navigation below.
                if ( (connectionClosedIdentity == ConnectionClosedIdentity.CloseDuringAuthWizard )
                    || (connectionClosedIdentity == ConnectionClosedIdentity.ExpoMode)
                    || (connectionClosedIdentity == ConnectionClosedIdentity.LostConnection)
                    || (connectionClosedIdentity == ConnectionClosedIdentity.ClosedByModerator)
                    || (connectionClosedIdentity == ConnectionClosedIdentity.CloseWhileConnecting) )
                {
                    // Besides the title, this call fills _dialogMessage, which the alert reads
                    // next.
                    var title = GetConnectionStatusDialogTitle(connectionClosedIdentity);
                    await DisplayAlert(title, _dialogMessage, "OK");
                }

                try
                {
                    // The modal is popped first, and the data parent is disposed only after the
                    // pop finishes.
                    await Sharelink.Infrastructure.Toolkit.Services.NavigationService.PopModalAsync(Navigation, true);
                    ViewModels.Locator.Current.DisposeDataParent();
                    // The main page is replaced only when it is an AppNavigationPage whose current
                    // page is not already a DiscoveryPage2; otherwise nothing more is done.
                    if ( !(Application.Current.MainPage is AppNavigationPage CN) )
                    {
                        return;
                    }

                    if ( CN.CurrentPage is DiscoveryPage2 )
                    {
                        return;
                    }
                    await Toolkit.Services.NavigationService.SetMainPage(Application.Current.MainPage.Navigation, new AppNavigationPage(new DiscoveryPage2()), true, true);
                }
                catch ( Exception )  // Modal navigation error
                {
                }
            });
        }


        /// <summary>
        /// Returns the alert title and, as a side effect, sets _dialogMessage. Example:
        /// ClosedByModerator with Mod_Username empty gives "Session Ended" and the generic
        /// moderator message; with a name it gives the Message text built from that name. An
        /// unlisted status logs an error, returns an empty title and leaves _dialogMessage
        /// unchanged.
        /// </summary>
        private string GetConnectionStatusDialogTitle(ConnectionClosedIdentity status)
        {
            string title = string.Empty;
            switch ( status )
            {
                case ConnectionClosedIdentity.CloseDuringAuthWizard:
                case ConnectionClosedIdentity.CloseWhileConnecting:
                    title = "Session Ended";
                    _dialogMessage = "You have been disconnected from the ShareLink Pro device.";
                    break;
                case ConnectionClosedIdentity.ClosedByModerator:
                    title = "Session Ended";
                    if ( string.IsNullOrEmpty(Mod_Username) )
                    {
                        _dialogMessage = "You have been disconnected by the moderator from the session";
                    }
                    else
                    {
                        _dialogMessage = Message.YouHaveBeenDisconnectedByModeratorFromActiveSession(Mod_Username);
                    }

                    break;
                case ConnectionClosedIdentity.LostConnection:
                    title = "Lost Connection";
                    _dialogMessage = Message.YouHaveBeenDisconnected;
                    break;
                case ConnectionClosedIdentity.ExpoMode:
                    title = "Session Ended";
                    _dialogMessage = "The session has ended because an administrator has enabled Expo mode.";
                    break;
                default:
                    CrossUtility.Current.DebugLogger.Error(new NotImplementedException($"ConnectionClosedIdentity: {status.ToString()}"));
                    break;
            }

            return title;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A page coming back on screen means the user has returned to it, so the flag that
            // suppresses connection-closed handling is cleared.
            SharelinkApp.Media.IsExternalMediaAppLaunched = false;
            CrossMessaging.Current.Register<ConnectionClosedMessage>(this, OnConnectionClosed);

            // If this page is new modal page, use HasSessionEndedEventHandledByUI as false.
            Settings.Current.HasSessionEndedEventHandledByUI = false;

            if ( CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.Apple &&
                 CrossDevice.Current.Info.Model.Equals("iPhone X/Xs/Xsm/Xr") )
            {
                // The measured insets are kept only for left and right; top is forced to 23 and
                // bottom to 0.
                var inset = iOSPage.SafeAreaInsets(this.On<iOS>());
                inset.Top = 23;
                inset.Bottom = 0;
                this.Padding = inset;
            }
        }

        /// <summary>
        /// async void because it overrides a void method; the page stops listening for
        /// connection-closed messages before awaiting the current view's own OnDisappearing.
        /// </summary>
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            CrossMessaging.Current.Unregister<ConnectionClosedMessage>(this, OnConnectionClosed);

            try
            {
                // Only the view currently shown in Middle is told it is disappearing; the other
                // cached views are not.
                if ( Middle.Content is AuthenticateView v )
                {
                    await v.OnDisappearing();
                }
            }
            catch ( Exception )
            {
            }
        }

        /// <summary>
        /// The event may come from any thread, so all view changes are marshalled to the main
        /// thread.
        /// </summary>
        void OnWizardPageChanged(object sender, ConnectWizardViewType e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Every view is cleared first, so after the switch only the new view is
                    // flagged as current.
                    foreach ( var v in Views.Values )
                    {
                        v.IsCurrentView = false;
                    }

                    // Views are re-bound on each switch to pick up the model's current device; a
                    // null device keeps whatever binding they had before.
                    if ( Vm.Device != null )
                    {
                        SetBindingContext(Vm.Device);
                    }

                    int i = (int)e;
                    // Middle is hidden while its content is replaced, then the new content and
                    // Middle are made fully visible.
                    Middle.Opacity = 0;
                    Middle.Content = Views[i];
                    Middle.Content.Opacity = 1;
                    Middle.Opacity = 1;
                    // An exception from the view's OnAppearing is absorbed here, so the view is
                    // still marked current below.
                    try
                    {
                        Views[i].OnAppearing();
                    }
                    catch ( Exception )
                    {
                    }

                    Views[i].IsCurrentView = true;
                }
                catch ( Exception )
                { }
            });
        }
    }
}
