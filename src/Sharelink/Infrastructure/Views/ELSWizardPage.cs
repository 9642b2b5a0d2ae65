/*
 * Builds the shared layout and connection handling for a family of full-screen wizard pages, each
 * with a single text entry. The constructor calls the abstract CreateView, and derived pages
 * assemble it from lazily created parts such as MainContent, Top, EntryLayout and ButtonsLayout.
 * Each part is built on first read and cached in a field, so later reads return the same control.
 * OnAppearing subscribes to the connect service events and to ConnectionClosedMessage, and
 * OnDisappearing removes them, so the handlers run only while the page is shown. When a connection
 * closes, an alert is shown and the app root is replaced with the PIN page or the discovery page,
 * depending on Settings.Current.WorkflowConnection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanterex.Platform.Messaging;
using Rg.Plugins.Popup.Pages;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Services;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Infrastructure.Messages;
using Sharelink.Infrastructure.Toolkit.Helpers;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Lanterex.Forms.Controls;
using Sharelink.Plugin.Utility;
using System.Timers;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Plugin;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Derived pages supply the title, placeholder and remember-me texts, build the content in
    /// CreateView and handle submit; the other hooks are virtual with default behaviour.
    /// </summary>
    public abstract class ELSWizardPage : ContentPage
    {
        /// <summary>
        /// Backing fields for the lazily built controls below; each starts null and is filled on
        /// the first read of its property.
        /// </summary>
        Grid _top = null;
        protected Grid bottomContent, mainContent;
        SharelinkLabel titleContent;
        BoxView entryLine;
        BorderlessEntry textEntry;
        protected Grid buttonsLayout;
        protected StackLayout entryLayout;
        Button _closeButton=null;
        BorderFrame errorFrame;
        SharelinkLabel errorLabel;
        ScrollView _scrollWrapper;
        RememberMeCheckbox _checkBox;
        HyperlinkButton cancelButton;
        Lanterex.Forms.Controls.ImageButton submitButton2;
        /// <summary>
        /// Set only as a side effect of GetConnectionStatusDialogTitle and read back through
        /// DialogMessage.
        /// </summary>
        string _dialogMessage;

        /// <summary>
        /// Built from the static PADDINGS table, which is initialized before any instance, so this
        /// initializer can index it. SharelinkApp.Size.GetSize chooses one of the four thicknesses.
        /// </summary>
        protected Thickness DefaultPadding = SharelinkApp.Size.GetSize(new List<Thickness> {
            new Thickness(PADDINGS[0][0], PADDINGS[0][1], PADDINGS[0][2], PADDINGS[0][3]),
            new Thickness(PADDINGS[1][0], PADDINGS[1][1], PADDINGS[1][2], PADDINGS[1][3]),
            new Thickness(PADDINGS[2][0], PADDINGS[2][1], PADDINGS[2][2], PADDINGS[2][3]),
            new Thickness(PADDINGS[3][0], PADDINGS[3][1], PADDINGS[3][2], PADDINGS[3][3]) });

        protected abstract string RememberMeText { get; }
        protected abstract string PlaceholderText { get; }
        protected abstract string TitleText { get; }
        protected string DialogMessage => _dialogMessage;
        protected string DialogTitle => "Session Ended";


        /// <summary>
        /// CreateView is a virtual call made from the base constructor. The derived class's field
        /// initializers have run by then, but its constructor body has not, so CreateView must not
        /// depend on state that body sets.
        /// </summary>
        public ELSWizardPage()
        {
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            Content = CreateView();
        }

        /// <summary>
        /// Resolved from the locator on every access rather than cached, so subscribe and
        /// unsubscribe both go through whatever instance Locator.Current holds at that moment.
        /// </summary>
        protected IElsConnectService ConnectService => Locator.Current.ElsConnectService;
        protected RememberMeCheckbox CheckBox
        {
            get
            {

                // RememberMeText is read once, when the checkbox is first created; later changes
                // to the override are not reflected in the checkbox text.
                if (_checkBox == null)
                {
                    _checkBox = new RememberMeCheckbox
                    {
                        WidthRequest = 40d,
                        HeightRequest = 40d,
                        Checked = false,
                        Text = RememberMeText

                    };
                    _checkBox.CheckedChanged += OnRememberCheckboxChanged;

                }
                return _checkBox;
            }
        }
        protected virtual HyperlinkButton CancelButton
        {
            get
            {
                if (cancelButton == null)
                {
                    // Starts from the primary-coloured action button and then replaces its
                    // background and text colour, giving a transparent text-style button.
                    cancelButton = GetActionButton(LayoutOptions.FillAndExpand, "CANCEL");
                    cancelButton.BackgroundColor = Color.Transparent;
                    cancelButton.TextColor = Color.FromHex("#0061CD");
                    // Shares OnCancelButtonClicked with CloseButton, so both controls disconnect
                    // through the same virtual hook.
                    cancelButton.Clicked += OnCancelButtonClicked;
                }
                return cancelButton;
            }
        }
        protected virtual Grid ButtonsLayout
        {
            get
            {
                if (buttonsLayout == null)
                {
                    // Reading this property also creates CancelButton and SubmitButton2, which are
                    // placed in columns 0 and 1 of row 0.
                    buttonsLayout = new Grid
                    {
                        BackgroundColor = Color.Transparent,
                        Padding = DefaultPadding,
                        ColumnSpacing = 25,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,


                    };

                    buttonsLayout.Children.Add(CancelButton, 0, 0);
                    buttonsLayout.Children.Add(SubmitButton2, 1, 0);

                }

                return buttonsLayout;
            }
        }

        protected virtual Lanterex.Forms.Controls.ImageButton SubmitButton2
        {
            get
            {
                if (submitButton2 == null)
                {
                    // Four candidate sizes are passed to the font helper, which picks one.
                    var fontSizes = new List<NamedSize> { NamedSize.Large, NamedSize.Large, NamedSize.Medium, NamedSize.Medium };
                    var fontSize = SharelinkApp.Font.GetNamedSize(typeof(Label), fontSizes);
                    // Starts disabled; the TextView TextChanged handler enables it only while the
                    // entry holds non-empty text.
                    submitButton2 =new Lanterex.Forms.Controls.ImageButton() {
                        Text="CONTINUE",
                        HorizontalOptions=LayoutOptions.FillAndExpand,
                        BackgroundGradient = SharelinkApp.GetBackground(),
                        BorderColor = Color.Transparent,
                        BackgroundColor = Color.Transparent,
                        CornerRadius = 1,
                        BorderWidth = 2.0,
                        TextColor = Color.White,
                        FontSize = fontSize,
                        IsEnabled = false,
                        WidthRequest = SharelinkApp.Size.GetSize(115, 200),
                        HeightRequest = SharelinkApp.Size.GetSize(45, 65),
                    };

                    submitButton2.Clicked += OnSubmitButtonClicked;
                }
                return submitButton2;
            }
        }
        protected virtual BorderFrame ErrorFrame {
            get {
                if(errorFrame == null) {
                    // Starts at opacity 0, so it takes up layout space but stays invisible until
                    // something fades it in; typing fades it back to 0.
                    errorFrame = new BorderFrame {
                        Opacity=0,
                        IsClippedToBounds = true,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HasShadow = false,
                        BorderColor = Color.Red,
                        Content = ErrorLabel
                    };
                }

                return errorFrame;
            }
        }
        protected virtual SharelinkLabel ErrorLabel {
            get {
                if(errorLabel == null) {
                    // The label is created with empty text and then given the fixed
                    // invalid-password message; MiddleTruncation keeps it to one line by cutting
                    // out the middle of long text.
                    errorLabel = SharelinkApp.Labels.GetLabel(string.Empty, Color.Red, FontAttributes.None,SharelinkApp.Font.GetNamedSize(typeof(Label),NamedSize.Micro,NamedSize.Small));
                    errorLabel.Text = "Invalid Password. Try Again.";
                    errorLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                    errorLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    errorLabel.HorizontalTextAlignment = TextAlignment.Center;
                    errorLabel.VerticalTextAlignment = TextAlignment.Center;
                    errorLabel.LineBreakMode = LineBreakMode.MiddleTruncation;
                }

                return errorLabel;
            }
        }
        protected BorderlessEntry TextView
        {
            get
            {
                if (textEntry == null)
                {
                    // InitializeTextEntry is the override point for the entry type and flags, such
                    // as IsPassword; the styling and handlers below are applied to whatever it
                    // returns.
                    textEntry = InitializeTextEntry();
                    textEntry.TextColor = Color.Black;
                    textEntry.FontSize = SharelinkApp.Font.GetNamedSize(typeof(Entry), NamedSize.Micro, NamedSize.Medium);
                    textEntry.PlaceholderColor = Color.Gray;
                    textEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
                    textEntry.VerticalOptions = LayoutOptions.End;
                    textEntry.Placeholder = PlaceholderText;
                    textEntry.BackgroundColor = Color.Transparent;
                    // Reading Underline here creates the underline on first focus if EntryLayout
                    // has not already created it. The line switches to the primary colour while
                    // focused and back to light gray otherwise.
                    textEntry.FocusChanged += (s, e) =>
                    {
                        if (e.IsFocused)
                        {
                            Underline.BackgroundColor = SharelinkApp.GetColor("Primary");
                        }
                        else
                        {
                            Underline.BackgroundColor = Color.LightGray;
                        }
                    };
                    // On every edit, the derived hook runs first, then the error frame fades out
                    // over 150 ms, and submit is enabled only for non-empty text; clearing the
                    // entry disables it again.
                    textEntry.TextChanged += (s, e) =>
                    {
                        OnTextEntryChanged(e.NewTextValue);
                        ErrorFrame.FadeTo(0, 150);
                        SubmitButton2.IsEnabled = !string.IsNullOrEmpty(e.NewTextValue);
                    };
                    // The keyboard's completion key calls the submit handler directly, with
                    // SubmitButton2 as the sender.
                    textEntry.Completed += (s, e) =>
                    {
                        OnSubmitButtonClicked(SubmitButton2, EventArgs.Empty);
                    };

                }

                return textEntry;
            }
        }
        protected BoxView Underline
        {
            get
            {
                if (entryLine == null)
                {
                    // Starts in a blue hex colour at 40% opacity; the TextView focus handler
                    // replaces the colour afterwards, while the opacity stays.
                    entryLine = new BoxView()
                    {
                        VerticalOptions = LayoutOptions.Center,
                        Opacity = .4,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = 1.5,
                        BackgroundColor = Color.FromHex("#0062CC"),

                    };
                }

                return entryLine;
            }
        }
        protected virtual bool HasCheckbox => true;
        protected virtual StackLayout EntryLayout
        {
            get
            {
                if (entryLayout == null)
                {
                    entryLayout = new StackLayout
                    {
                        BackgroundColor = Color.Transparent,
                        Spacing =5,
                        Padding = DefaultPadding,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };
                    // Order sets the visual stack: entry, underline, then the optional checkbox.
                    // Reading TextView and Underline here creates them if needed.
                    entryLayout.Children.Add(TextView);
                    entryLayout.Children.Add(Underline);

                    // HasCheckbox is read once, when the layout is first built; overriding it to
                    // false leaves the CheckBox uncreated unless something else reads it.
                    if (HasCheckbox)
                    {
                        entryLayout.Children.Add(CheckBox);
                    }
                }

                return entryLayout;
            }
        }
        protected virtual SharelinkLabel TitleContent
        {
            get
            {
                if (titleContent == null)
                {
                    titleContent = SharelinkApp.Labels.GetLabel(string.Empty, Color.White, FontAttributes.None, SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Medium, NamedSize.Large));
                    
                    // Four candidate paddings are given to GetSize, which picks the one to use;
                    // each has only a top inset, of 25 or 10.
                    titleContent.Padding = SharelinkApp.Size.GetSize(new List<Thickness> { new Thickness(0, 25, 0, 0), new Thickness(0, 10, 0, 0), new Thickness(0, 25, 0, 0), new Thickness(0, 10, 0, 0) });

                    titleContent.VerticalOptions = LayoutOptions.Center;
                    titleContent.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    titleContent.HorizontalTextAlignment = TextAlignment.Center;
                    titleContent.VerticalTextAlignment = TextAlignment.Center;
                    titleContent.Text = TitleText;
                }
                return titleContent;
            }
        }

        protected Grid Top
        {
            get
            {
                if(_top == null)
                {
                    // Three columns, Auto, Star and Auto: the close button sits in the first auto
                    // column and the title spans the first two.
                    _top = new Grid
                    {
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        Padding = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.FromHex("#1F282E"),
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Auto },
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = GridLength.Auto }
                        }
                    };
                    // Wraps CloseButton in a padded stack so its offset from the corner can vary
                    // with GetSize's choice without changing the button itself.
                    _top.Children.Add(new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions=LayoutOptions.Center,
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness> {
                            new Thickness(11,25,0,0),
                            new Thickness(10,10,0,0),
                            new Thickness(6,25,0,0),
                            new Thickness(6,10,0,0) }),
                        Children =
                        {
                            CloseButton
                        }
                    }, 0, 0);
                    
                    // Left 0 and right 2 are column bounds with the right one exclusive, so the
                    // title covers columns 0 and 1 and overlaps the close button's cell; centring
                    // keeps the text clear of it.
                    _top.Children.Add(TitleContent, 0, 2, 0, 1);
                }
                return _top;
            }
        }
        /// <summary>
        /// Returns a new RowDefinition on every read instead of caching one. MainContent reads it
        /// only once, when its grid is first built.
        /// </summary>
        protected virtual RowDefinition MiddleSpace
        {
            get
            {
                return new RowDefinition
                {
                    Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 50, 50, 30, 30 }), GridUnitType.Absolute),
                };
            }
        }
        protected virtual Grid MainContent
        {
            get
            {
                if(mainContent == null)
                {
                    // Three rows: a fixed header, the MiddleSpace gap, and a star row that takes
                    // the remaining height.
                    mainContent = new Grid
                    {
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions=LayoutOptions.FillAndExpand,
                        VerticalOptions=LayoutOptions.FillAndExpand,
                        RowSpacing =0,
                        RowDefinitions = {
                            new RowDefinition {Height = new GridLength (SharelinkApp.Size.GetSize(new List<double> { 85, 85, 100, 100 }), GridUnitType.Absolute)},
                            MiddleSpace,
                            new RowDefinition {Height = new GridLength (1, GridUnitType.Star)}
                        }
                    };
                    // The dark BoxView fills row 0 behind Top, so the header colour covers the
                    // whole row even where Top's children leave gaps; it must be added before Top
                    // to stay underneath.
                    mainContent.Children.Add(new BoxView() { BackgroundColor = Color.FromHex("#1F282E") }, 0, 0);
                    mainContent.Children.Add(Top, 0, 0);
                    // Row 1 is left without children, so it acts only as vertical spacing between
                    // the header and BottomContent.
                    mainContent.Children.Add(BottomContent, 0, 2);
                }
                return mainContent;
            }
        }
        protected virtual Grid BottomContent
        {
            get
            {
                if(bottomContent == null)
                {
                    // Creates two fixed-height rows and adds no children here; derived layouts
                    // place their content into these rows.
                    bottomContent = new Grid
                    {
                        BackgroundColor = Color.Transparent,
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Padding = 0,
                        RowDefinitions = {
                            new RowDefinition {Height = new GridLength (SharelinkApp.Size.GetSize<double>(new List<double> { 110, 110, 85, 85 }), GridUnitType.Absolute)},
                            new RowDefinition {Height = new GridLength (SharelinkApp.Size.GetSize<double>(new List<double> { 70, 70, 50, 50 }), GridUnitType.Absolute)}
                        }
                    };
                }
                return bottomContent;
            }
        }
        protected Button CloseButton
        {
            get
            {
                if (_closeButton == null)
                {
                    // CanCancel is read only at creation, so the button's visibility is fixed from
                    // then on.
                    _closeButton = new Button
                    {
                        Text = string.Empty,
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        ImageSource = "icn_menu_xCancel_FFFFFF.png",
                        IsVisible=CanCancel
                    };

                    _closeButton.Clicked += OnCancelButtonClicked;

                }

                return _closeButton;
            }
        }
        protected virtual bool CanCancel => true;

        // Overrides

        protected virtual BorderlessEntry InitializeTextEntry()
        {
            // Default entry shows plain text; an override can return an entry configured
            // differently, such as with IsPassword set.
            return new BorderlessEntry()
            {
                IsPassword = false
            };
        }

        protected virtual void OnTextEntryChanged(string text)
        {
        }

        protected abstract View CreateView();

        /// <summary>
        /// Builds a filled button in the primary colour with bold uppercase text, with its size
        /// chosen by the size helper; the h argument sets only its horizontal layout option.
        /// </summary>
        protected HyperlinkButton GetActionButton(LayoutOptions h, string text)
        {
            var fontSizes = new List<NamedSize> { NamedSize.Large, NamedSize.Large, NamedSize.Medium, NamedSize.Medium };
            var fontSize = SharelinkApp.Font.GetNamedSize(typeof(Label), fontSizes);
            return new HyperlinkButton
            {
                CornerRadius = 0,
                BorderColor = Color.Transparent,
                IsEnabled = true,
                IsUpperCase = true,
                Margin = new Thickness(0, 0, 0, 0),
                TextColor = Color.White,
                BackgroundColor = SharelinkApp.GetColor("Primary"),
                HorizontalOptions = h,

                Text = text,
                HeightRequest = SharelinkApp.Size.GetSize(38, 58),
                WidthRequest = SharelinkApp.Size.GetSize(115, 175),
                FontSize = fontSize,
                FontAttributes = FontAttributes.Bold
            };
        }

        protected virtual void OnRememberCheckboxChanged(object sender, Controls.CheckedChangedEventArgs e)
        {
        }

        protected virtual void OnAuthenticationRequired(object sender, ICredentialExtendedEventArg e)
        {
        }

        /// <summary>
        /// Runs on whichever thread raises Connected, so the navigation is posted to the main
        /// thread. The app root is replaced with a new navigation stack that starts at the media
        /// options for the connected device e.
        /// </summary>
        protected virtual void OnConnected(object sender, IDiscoveredDeviceViewModel e)
        {

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await NavigationService.SetMainPage(Navigation, new AppNavigationPage(new MediaOptionPage(e)), true);
            });

        }
        
        /// <summary>
        /// Only MaxCount and InvalidPresentationMode produce a toast; any other status is ignored
        /// here. The method is async void because it is an event handler, so any exception from the
        /// popup push is not returned to the caller.
        /// </summary>
        protected virtual async void OnError(object sender, IErrorEventArgs e)
        {
            if (e.ConnectStatus == ConnectStatus.MaxCount)
            {
                await NavigationService.PushPopupAsync(new PopupToastPage2("The maximum number of connections has been exceeded.",
                "Maximum Connections".ToUpper(), false));
            }

            if (e.ConnectStatus == ConnectStatus.InvalidPresentationMode)
            {
                await NavigationService.PushPopupAsync(new PopupToastPage2("We are unable to connect to this device while it is locked in Expo Mode. Contact an administrator to disable this feature.",
               "Device Unavailable".ToUpper(), false));
            }
        }

        /// <summary>
        /// Holds the moderator information from the last ConnectionClosedMessage, so
        /// GetConnectionStatusDialogTitle can name the moderator.
        /// </summary>
        private string Mod_Username { get; set; }

        /// <summary>
        /// Returns the alert title and, as a side effect, sets _dialogMessage, so DialogMessage is
        /// valid only after this call. For example, ClosedByModerator with Mod_Username "Unknown"
        /// gives "Session Ended" and the generic moderator message, while a real name goes into
        /// Message's formatted text. An unhandled status is logged, and the method returns an empty
        /// title and leaves the previous message in place.
        /// </summary>
        protected string GetConnectionStatusDialogTitle(ConnectionClosedIdentity status)
        {
            var title = string.Empty;

            switch (status)
            {
                case ConnectionClosedIdentity.ClosedBySelf:
                case ConnectionClosedIdentity.DisconnectedByTimer:
                    title = "Session Ended";
                    _dialogMessage = "You have been disconnected from the ShareLink Pro device.";
                    break;
                case ConnectionClosedIdentity.ClosedByModerator:
                    title = "Session Ended";
                    if (string.IsNullOrEmpty(Mod_Username) || Mod_Username == "Unknown")
                        _dialogMessage = "You have been disconnected by the moderator from the session";
                    else
                        _dialogMessage = Message.YouHaveBeenDisconnectedByModeratorFromActiveSession(Mod_Username);
                    break;
                case ConnectionClosedIdentity.LostConnection:
                    title = "Lost Connection";
                    _dialogMessage = Message.YouHaveBeenDisconnected;
                    break;
                case ConnectionClosedIdentity.ExpoMode:
                    title = "Session Ended";
                    _dialogMessage = "The session has ended because an administrator has enabled Expo mode.";
                    break;
                case ConnectionClosedIdentity.ClosedByServerForSystemReset:
                    title = "Session Ended";
                    _dialogMessage = "The system settings have been reset. Please try reconnecting or contact your administrator.";
                    break;
                default:
                    CrossUtility.Current.DebugLogger.Error(new NotImplementedException(
                        $"ConnectionClosedIdentity: {status.ToString()}"));
                    break;
            }

            return title;
        }

        /// <summary>
        /// Stores the moderator info first, because GetConnectionStatusDialogTitle reads
        /// Mod_Username when it builds the ClosedByModerator message.
        /// </summary>
        private void OnConnectionClosed(ConnectionClosedMessage conInfo)
        {
            Mod_Username = conInfo.DisconnectedByModeratorInfo;

            var status = conInfo.ConnectStatus;
            // These six cases match the ones GetConnectionStatusDialogTitle handles, so an alert
            // is shown only with a set title and message; any other status shows no alert.
            switch (status)
            {
                case ConnectionClosedIdentity.ClosedBySelf:
                case ConnectionClosedIdentity.ExpoMode:
                case ConnectionClosedIdentity.LostConnection:
                case ConnectionClosedIdentity.ClosedByModerator:
                case ConnectionClosedIdentity.ClosedByServerForSystemReset:
                case ConnectionClosedIdentity.DisconnectedByTimer:
                    // The title is captured before the lambda is queued, but DialogMessage is read
                    // only when the lambda runs on the main thread.
                    var dialogTitle = GetConnectionStatusDialogTitle(status);
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert(dialogTitle, DialogMessage, "OK");
                    });
                    break;
            }
           
            // Queued for every status, whether or not an alert was shown. It navigates through
            // Application.Current.MainPage rather than this page, and replaces the root with a new
            // navigation stack.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // WorkflowConnection selects where the user goes after a disconnect: the PIN entry
                // page when set, and device discovery otherwise.
                if (Settings.Current.WorkflowConnection)
                {
                    await NavigationService.SetMainPage(
                        Application.Current.MainPage.Navigation,
                        new AppNavigationPage(new ELSPinPage()), true);
                }
                else
                {
                    await NavigationService.SetMainPage(
                        Application.Current.MainPage.Navigation,
                        new AppNavigationPage(new DiscoveryPage2()), true);
                }

            });

        }

        // overrides page overrides

        protected override async void OnAppearing()
        {
            // The three service events are subscribed here and removed in OnDisappearing; each +=
            // has a matching -=, so handlers are not kept after the page leaves.
            base.OnAppearing();
            ConnectService.AuthenticationRequired += OnAuthenticationRequired;
            ConnectService.Connected += OnConnected;
            ConnectService.Error += OnError;


            // Register for Connection Closed Notification
            CrossMessaging.Current.Register<ConnectionClosedMessage>(this, OnConnectionClosed);

            // Dismisses the shared busy popup if one is open, so a page arriving after a busy
            // operation is not left covered by it.
            if (SharelinkApp.BusyPage != null)
            {
                await NavigationService.RemovePopupPageAsync(SharelinkApp.BusyPage, true);
            }

            
        }

        /// <summary>
        /// Mirrors OnAppearing exactly: the same three handlers and the same message registration
        /// are removed, so connection events arriving while another page is shown do not reach this
        /// one.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ConnectService.AuthenticationRequired -= OnAuthenticationRequired;
            ConnectService.Connected -= OnConnected;
            ConnectService.Error -= OnError;
            // Unregister for Connection Closed Notification
            CrossMessaging.Current.Unregister<ConnectionClosedMessage>(this, OnConnectionClosed);
        }

        /// <summary>
        /// Default cancel only asks the service to disconnect; the resulting
        /// ConnectionClosedMessage, if the service sends one, drives the alert and navigation.
        /// </summary>
        protected virtual void OnCancelButtonClicked(object sender, EventArgs e)
        {
            ConnectService.Disconnect();
        }

        protected abstract void OnSubmitButtonClicked(object sender, EventArgs e);

        // Internal code 

        internal static Dictionary<int, List<double>> PADDINGS = new Dictionary<int, List<double>> {
            //left,top,right,bottom
            {0,new List<double>{ 165,0,165,0} },
            {1,new List<double>{85,0,85,0} },
            {2,new List<double>{ 20,0,20,0} },
            {3,new List<double>{ 20,0,20,0} }
        };

        /// <summary>
        /// Removes every page whose type is neither dest nor current, then pops the top page.
        /// Example: with stack [A, B, C], dest A and current C, the reversed walk visits C, B and
        /// A, removes only B, and PopAsync then pops C, leaving A on top. Pages of the dest or
        /// current type are all kept, including duplicates.
        /// </summary>
        protected async Task PopToPage(Type dest, Type current)
        {
            // Works on a copy of the stack so that pages can be removed from Navigation while it
            // is being walked.
            List<Page> nav_stack = Navigation.NavigationStack.ToList();
            nav_stack.Reverse();
            foreach (Page page in nav_stack)
            {
                if (page.GetType() != dest && page.GetType() != current)
                {
                    Navigation.RemovePage(page);
                }
            }
            await Navigation.PopAsync();
        }
    }
}
