/*
 * Builds a popup menu of tappable rows. Each row is an icon, a label and a transparent button laid
 * over them, and the menu sits in a frame near the top right of the screen. The constructor that
 * takes a MediaOptionPageViewModel produces the connected layout. In that layout the device's
 * access mode and the user's role, both read from Locator when the frame is first built, decide
 * which optional rows appear. The bool constructor without a view model produces a three-row
 * layout. Each button handler first closes all popups and then pushes or swaps a page.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Sharelink.Data.Abstractions.Enums;
using static Sharelink.Data.Abstractions.Icons;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Infrastructure.Views.Onboarding;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    /// <seealso cref="Rg.Plugins.Popup.Pages.PopupPage" />
    public class PopupMenuOptionsPage : PopupPage
    {
        /// <summary>
        /// Chooses between the connected and unconnected layouts and row spacing, and is passed
        /// into the About and Edit Profile view models.
        /// </summary>
        readonly bool _isConnected;
        /// <summary>
        /// Null when the page is built through the bool constructor, so the appearing and
        /// disappearing overrides check it.
        /// </summary>
        readonly MediaOptionPageViewModel _vm;
        /// <summary>
        /// Filled on first read of ModerateRuntimeVm from _vm, and stays null while _vm is null.
        /// </summary>
        Data.Abstractions.ViewModels.IModerateRunTimeViewModel _moderateRuntimeVm;
        Frame _frameContainer;
        private MenuOptionButton _editProfileButton;
        private MenuOptionButton _moderateButton;
        private MenuOptionButton _displayPowerButton;
        private MenuOptionButton _webShareButton;
        private MenuOptionButton _aboutButton;
        private MenuOptionButton _walkThroughButton;
        private MenuOptionButton _disconnectButton;
        private SharelinkLabel _editProfileLabel;
        private SharelinkLabel _webShareLabel;
        private StackLayout _moderateLayout;
        private SharelinkLabel _moderateLabel;
        private SharelinkLabel _moderateOnOffLabel;
        private SharelinkLabel _displayPowerLabel;
        private SharelinkLabel _aboutLabel;
        private SharelinkLabel _walkthroughLabel;
        private SharelinkLabel _disconnectLabel;
        /// <summary>
        /// Static, so the flag is shared by every instance. This class only ever clears it, in the
        /// Disappearing handler.
        /// </summary>
        static bool _isOpen;
        private ViewModels.DisplayPowerViewModel _displaypowerVm;
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PopupMenuOptionsPage"/> is open.
        /// </summary>
        /// <value>
        ///   <c>true</c> if open; otherwise, <c>false</c>.
        /// </value>
        public static bool IsOpen
        {
            get { return _isOpen; }
            set { _isOpen = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PopupMenuOptionsPage"/> class.
        /// </summary>
        /// <param name="vm">The vm.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public PopupMenuOptionsPage(Infrastructure.ViewModels.MediaOptionPageViewModel vm) : this(true)
        {
            // The chained this(true) call has already run, so _isConnected is true and the base
            // constructor skipped setting Content.
            this._vm = vm != null ? vm : throw new ArgumentNullException();
            // Content is set only after _vm is assigned because the connected branch of
            // FrameContainer reads _vm.IsWebShareVisible. Building it earlier, in the chained
            // constructor, would hit a null _vm.
            this.Content = FrameContainer;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PopupMenuOptionsPage"/> class.
        /// </summary>
        /// <param name="isConnected">if set to <c>true</c> [is connected].</param>
        public PopupMenuOptionsPage(bool isConnected = false)
        {
            // Must be assigned before FrameContainer is first read, because the grid layout
            // branches on it.
            this._isConnected = isConnected;
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            this.CloseWhenBackgroundIsClicked = true; // default value
            // Zero alpha makes the page background fully transparent, so only the framed menu is
            // visible.
            this.BackgroundColor = Color.FromRgba(0, 0, 0, 0);
            // GetSize picks one entry from the four-element list. The last two entries add a
            // 100-unit left inset that the first two don't have.
            this.Padding = SharelinkApp.Size.GetSize<Thickness>(new List<Thickness>()
            {
                new Thickness(0,35,24,0),
                new Thickness(0,50,38,0),
                new Thickness(100,16,17,0),
                new Thickness(100,16,17,0),
            });
            // With isConnected true, Content is left unset here. Either the view-model constructor
            // sets it after _vm exists, or a caller passing true directly gets a page with no
            // content.
            if (!isConnected)
            {
                this.Content = FrameContainer;
            }
            // Clears the static IsOpen flag whenever the popup leaves the screen, including when
            // it is closed by a background tap.
            this.Disappearing += PopupMenuOptionsPage_Disappearing;

        }

        /// <summary>
        /// Runs alongside OnDisappearing below, which resets the view model flag separately.
        /// </summary>
        private void PopupMenuOptionsPage_Disappearing(object sender, EventArgs e)
        {
            IsOpen = false;
        }

        /// <summary>
        /// Unlike the cached properties, this one builds a new button and overwrites the field on
        /// every read. FrameContainer reads it once per build.
        /// </summary>
        MenuOptionButton DisconnectButton => _disconnectButton = new MenuOptionButton()
        {
            BackgroundColor = Color.Transparent
        }.Action(s =>
        {
            s.Clicked += async (s, e) =>
            {
                // The navigation object of the current main page is captured before the main page
                // is replaced at the end of the handler.
                var n = Application.Current.MainPage.Navigation;
                // Steps run in order: disconnect through the view model, close popups, run the
                // discovery sort command, dispose Locator's data parent, then make a new
                // navigation page rooted at DiscoveryPage2 the main page.
                await _vm.Disconnect();
                await Toolkit.Services.NavigationService.PopAllPopupAsync();
                Locator.Current.Discovery.SortCommandWithDirection.Execute(null);
                Locator.Current.DisposeDataParent();
                await Toolkit.Services.NavigationService.SetMainPage(n, new Controls.AppNavigationPage(new DiscoveryPage2()));
            };
        });
        /// <summary>
        /// Builds a new button on every read. A click closes all popups and pushes the onboarding
        /// page onto the main page's navigation.
        /// </summary>
        MenuOptionButton WalkThroughButton => _walkThroughButton = new MenuOptionButton()
        {
            BackgroundColor = Color.Transparent
        }.Action(s =>
        {
            s.Clicked += async (s, e) =>
            {
                await Toolkit.Services.NavigationService.PopAllPopupAsync();
                await Toolkit.Services.NavigationService.PushAsync(Application.Current.MainPage.Navigation, new OnboardingPage());
            };
        });
        /// <summary>
        /// Builds a new button on every read. A click passes _isConnected to InfoViewModel and its
        /// negation to AboutPage.
        /// </summary>
        MenuOptionButton AboutButton => _aboutButton = new MenuOptionButton()
        {
            BackgroundColor = Color.Transparent
        }.Action(s =>
        {
            s.Clicked += async (s, e) =>
            {
                await Toolkit.Services.NavigationService.PopAllPopupAsync();
                await Toolkit.Services.NavigationService.PushAsync(Application.Current.MainPage.Navigation, new AboutPage(new InfoViewModel(_isConnected), !_isConnected));
            };
        });
        /// <summary>
        /// Cached with ??, so the button and its handler are created once. The edit profile view
        /// model receives !_isConnected, the opposite of the flag given to InfoViewModel.
        /// </summary>
        MenuOptionButton EditProfileButton => _editProfileButton ?? (_editProfileButton = new MenuOptionButton()
        {
            BackgroundColor = Color.Transparent
        }.Action(s =>
        {
            s.Clicked += async (s, e) =>
            {
                await Toolkit.Services.NavigationService.PopAllPopupAsync();
                await Toolkit.Services.NavigationService.PushAsync(Application.Current.MainPage.Navigation,
                    new PopupEditProfilePage(new EditProfileViewModel(!_isConnected), true));
            };
        }));
        /// <summary>
        /// Cached once. Besides the click handler, a second Action makes _vm the binding context
        /// and binds IsEnabled to IsWebShareVisible, so the button stays in step with later changes
        /// to that property.
        /// </summary>
        MenuOptionButton WebShareButton => _webShareButton ?? (_webShareButton = new MenuOptionButton()
        {
            BackgroundColor = Color.Transparent
        }.Action(s =>
        {
            s.Clicked += async (s, e) =>
            {
                await Toolkit.Services.NavigationService.PopAllPopupAsync();
                await Toolkit.Services.NavigationService.PushAsync(Application.Current.MainPage.Navigation,
                    new PopupWebSharePage(new WebShareViewModel(), true));
            };

        }).Action(s => { s.BindingContext = _vm; s.SetBinding(VisualElement.IsEnabledProperty, nameof(MediaOptionPageViewModel.IsWebShareVisible)); }));
        SharelinkLabel EditProfileLabel => _editProfileLabel != null ? _editProfileLabel : _editProfileLabel = GetButtonLabel("Edit Profile");
        /// <summary>
        /// Carries the same IsEnabled binding as WebShareButton, so label and button are enabled or
        /// disabled together.
        /// </summary>
        SharelinkLabel WebShareLabel => _webShareLabel != null ? _webShareLabel : _webShareLabel = GetButtonLabel("Web View").Action(s => { s.BindingContext = _vm; s.SetBinding(VisualElement.IsEnabledProperty, nameof(MediaOptionPageViewModel.IsWebShareVisible)); });
        /// <summary>
        /// A click opens PopupModeratePage with the runtime view model that ModerateRuntimeVm takes
        /// from _vm.
        /// </summary>
        MenuOptionButton ModerateButton => _moderateButton != null ? _moderateButton : _moderateButton = new MenuOptionButton()
        {
            BackgroundColor = Color.Transparent
        }.Action(s =>
        {
            s.Clicked += async (s, e) =>
            {
                await Toolkit.Services.NavigationService.PopAllPopupAsync();
                await Toolkit.Services.NavigationService.PushAsync(Application.Current.MainPage.Navigation, new PopupModeratePage(ModerateRuntimeVm, true));
            };
        });

        /// <summary>
        /// Copies _vm.ModerateRuntimeVm once and caches it. It yields null when _vm is null, but
        /// only the connected layout, which always has _vm, uses it.
        /// </summary>
        Data.Abstractions.ViewModels.IModerateRunTimeViewModel ModerateRuntimeVm => _moderateRuntimeVm != null ? _moderateRuntimeVm : _moderateRuntimeVm = _vm != null ? _vm.ModerateRuntimeVm : null;
        /// <summary>
        /// Built on first read and reused, so every display power popup opened from this page
        /// shares one DisplayPowerViewModel.
        /// </summary>
        Data.Abstractions.ViewModels.IDisplayPowerViewModel DisplayPowerVm => _displaypowerVm != null ? _displaypowerVm : _displaypowerVm = new ViewModels.DisplayPowerViewModel();
        /// <summary>
        /// Stacks the Moderate label over the on/off state label with no spacing. This stack takes
        /// the place of a single label in the Moderate row.
        /// </summary>
        StackLayout ModerateLayout => _moderateLayout != null ? _moderateLayout : _moderateLayout = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 0 }.Action(s =>
        {
            s.Children.Add(ModerateLabel);
            s.Children.Add(ModerateOnOffLabel);
        });
        SharelinkLabel ModerateLabel => _moderateLabel != null ? _moderateLabel : _moderateLabel = GetButtonLabel("Moderate");
        /// <summary>
        /// Text and TextColor are bound to the runtime view model's ModeratedSessionState and
        /// TextColor properties, so the state line updates as the session mode changes.
        /// </summary>
        SharelinkLabel ModerateOnOffLabel => _moderateOnOffLabel ??
                                            (_moderateOnOffLabel =
                                                SharelinkApp.Labels.GetLabel("ModeratedSessionState", ModerateRuntimeVm, Color.Black, FontAttributes.None, SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Small, NamedSize.Medium))
                                                    .Action(s => { s.SetBinding(Label.TextProperty, nameof(Data.Abstractions.ViewModels.IModerateRunTimeViewModel.ModeratedSessionState)); s.SetBinding(Label.TextColorProperty, nameof(Data.Abstractions.ViewModels.IModerateRunTimeViewModel.TextColor)); s.Margin = SharelinkApp.Size.GetSize(new List<Thickness> { new Thickness(5, 0, 0, 0), new Thickness(5, 0, 0, 0), new Thickness(3, 0, 0, 0), new Thickness(3, 0, 0, 0) }); })
                                                );
        /// <summary>
        /// Cached once. The click handler closes popups before it checks access, so a click always
        /// dismisses the menu even when no page follows.
        /// </summary>
        MenuOptionButton DisplayPowerButton => _displayPowerButton != null ? _displayPowerButton : _displayPowerButton = new MenuOptionButton()
        {
            BackgroundColor = Color.Transparent
        }.Action(s =>
        {
            s.Clicked += async (s, e) =>
            {
                await Toolkit.Services.NavigationService.PopAllPopupAsync();

                // Recomputed at click time with the same rule as displayPowerVisible in
                // FrameContainer, because the mode and role may have changed since the rows were
                // built.
                var viewMode = Locator.Current.ConnectDeviceService.Device.Model.AccessModeEnum == AccessMode.Moderated ||
                               Locator.Current.ConnectDeviceService.Device.Model.AccessModeEnum == AccessMode.RuntimeModerated;
                var isDisplayAccess = Locator.Current.ConnectDeviceService.Device.Credentials.Role ==
                                      Role.Moderator;
                // Example: under AccessMode.Moderated with a non-moderator role, viewMode is true
                // and isDisplayAccess is false, so nothing is pushed after the popups close.
                if ((!viewMode || isDisplayAccess))
                {
                    await Toolkit.Services.NavigationService.PushAsync(Application.Current.MainPage.Navigation, new PopupDisplayPowerPage(DisplayPowerVm, true));
                }
            };
        });
        SharelinkLabel DisplayPowerLabel => _displayPowerLabel != null ? _displayPowerLabel : _displayPowerLabel = GetButtonLabel("Display Power");
        SharelinkLabel WalkThroughLabel => _walkthroughLabel != null ? _walkthroughLabel : _walkthroughLabel = GetButtonLabel("Walkthrough");
        SharelinkLabel AboutLabel => _aboutLabel != null ? _aboutLabel : _aboutLabel = GetButtonLabel("About");
        SharelinkLabel DisconnectLabel => _disconnectLabel != null ? _disconnectLabel : _disconnectLabel = GetButtonLabel("Disconnect");
        /// <summary>
        /// Built on first read and cached, so the access checks below run once per page instance,
        /// not on each appearance.
        /// </summary>
        Frame FrameContainer => _frameContainer != null ? _frameContainer : _frameContainer = new Frame().Action(f =>
        {
            f.Padding = 0;
            f.BackgroundColor = Color.Transparent;
            f.HorizontalOptions = LayoutOptions.End;
            f.VerticalOptions = LayoutOptions.Start;
            f.Content = new Grid().Action(f =>
            {
                f.Padding = 0;
                // The connected menu puts 12 units between rows and the shorter unconnected menu
                // puts 4.
                f.RowSpacing = _isConnected ? 12 : 4;
                f.ColumnSpacing = 0;
                f.IsClippedToBounds = true;
                f.HorizontalOptions = LayoutOptions.FillAndExpand;
                f.VerticalOptions = LayoutOptions.CenterAndExpand;
                f.BackgroundColor = Color.White;
                var i = 0;
                if (_isConnected)
                {
                    // The Moderate row is for the runtime modes, whose current mode can change.
                    // RuntimeModerated counts both as user access and as view mode. In that mode
                    // the Moderate row appears, but display power needs the moderator role.
                    var userAccess = Locator.Current.ConnectDeviceService.Device.Model.AccessModeEnum == AccessMode.RuntimeOpen ||
                                     Locator.Current.ConnectDeviceService.Device.Model.AccessModeEnum ==
                                     AccessMode.RuntimeModerated;
                    var viewMode = Locator.Current.ConnectDeviceService.Device.Model.AccessModeEnum ==
                                   AccessMode.Moderated ||
                                   Locator.Current.ConnectDeviceService.Device.Model.AccessModeEnum == AccessMode.RuntimeModerated;
                    var moderatorMode = Locator.Current.ConnectDeviceService.Device.Credentials.Role ==
                                        Role.Moderator;
                    // Example: with AccessMode.Moderated and a non-moderator, the Moderate, Display
                    // Power and Web View rows are all omitted. That leaves five rows: Edit
                    // Profile, About, Walkthrough, the separator and Disconnect. With every
                    // condition true there are eight rows.
                    var displayPowerVisible = (!viewMode || moderatorMode);
                    var webShareVisible = (!viewMode || moderatorMode) && _vm.IsWebShareVisible;
                    // The order of RowDefinitions must match the order of the i++ indexes used
                    // when children are added below. Adding or removing a row means changing both
                    // the definition and its matching child.
                    f.RowDefinitions.Add(new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 55, 55, 55, 50 }), GridUnitType.Absolute) });
                    if (userAccess)
                    {
                        f.RowDefinitions.Add(new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 55, 55, 55, 50 }), GridUnitType.Absolute) });
                    }
                    if (displayPowerVisible)
                    {
                        f.RowDefinitions.Add(new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 55, 55, 55, 50 }), GridUnitType.Absolute) });
                    }
                    if (webShareVisible)
                    {
                        f.RowDefinitions.Add(new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 55, 55, 55, 50 }), GridUnitType.Absolute) });
                    }
                    f.RowDefinitions.Add(new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 55, 55, 55, 50 }), GridUnitType.Absolute) });
                    f.RowDefinitions.Add(new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 55, 55, 55, 50 }), GridUnitType.Absolute) });
                    // The one-unit row holds the coloured BoxView separator placed just above
                    // Disconnect.
                    f.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });
                    f.RowDefinitions.Add(new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 55, 55, 55, 50 }), GridUnitType.Absolute) });
                    // i starts at 0 and increases once per added child, so the optional rows shift
                    // every later row's index. With only Moderate omitted, About lands in row 3
                    // instead of 4.
                    f.Children.Add(GetRowGrid(GetRowIcon(Row.EditProfileIcon), EditProfileLabel, EditProfileButton), 0, i++);
                    if (userAccess)
                    {
                        f.Children.Add(GetRowGrid(GetRowIcon(Row.ModerateModeIcon), ModerateLayout, ModerateButton),
                            0, i++);
                    }
                    if (displayPowerVisible)
                    {
                        f.Children.Add(GetRowGrid(GetRowIcon(Row.DisplayPower), DisplayPowerLabel, DisplayPowerButton),
                            0, i++);
                    }
                    if (webShareVisible)
                    {
                        f.Children.Add(GetRowGrid(GetRowIcon(Row.WebShareIcon), WebShareLabel, WebShareButton), 0, i++);
                    }
                    f.Children.Add(GetRowGrid(GetRowIcon(Row.About), AboutLabel, AboutButton), 0, i++);
                    f.Children.Add(GetRowGrid(GetRowIcon(Row.Walkthrough), WalkThroughLabel, WalkThroughButton), 0, i++);
                    // The BoxView fills its one-unit row, which draws a thin line across the menu.
                    f.Children.Add(new BoxView { BackgroundColor = Color.FromHex("#0075D3"), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand }, 0, i++);
                    f.Children.Add(GetRowGrid(GetRowIcon(Row.Disconnect), DisconnectLabel, DisconnectButton), 0, i++);
                }
                else
                {
                    // The unconnected menu holds Edit Profile, About and Walkthrough, in that
                    // order.
                    f.RowDefinitions.Add(new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 55, 55, 55, 50 }), GridUnitType.Absolute) });
                    f.RowDefinitions.Add(new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 55, 55, 55, 50 }), GridUnitType.Absolute) });
                    f.RowDefinitions.Add(new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 55, 55, 55, 50 }), GridUnitType.Absolute) });
                    f.RowDefinitions.Add(new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 55, 55, 55, 50 }), GridUnitType.Absolute) });
                    f.Children.Add(GetRowGrid(GetRowIcon(Row.EditProfileIcon), EditProfileLabel, EditProfileButton), 0, i++);
                    f.Children.Add(GetRowGrid(GetRowIcon(Row.About), AboutLabel, AboutButton), 0, i++);
                    f.Children.Add(GetRowGrid(GetRowIcon(Row.Walkthrough), WalkThroughLabel, WalkThroughButton), 0, i++);
                   
                }
            });
            // The frame is 250 units wide for the first two size entries and 210 for the other
            // two.
            f.WidthRequest = SharelinkApp.Size.GetSize(new List<double> { 250, 250, 210, 210 });
        });
        /// <summary>
        /// Makes a square icon, equal width and height, that keeps its aspect ratio inside the box.
        /// </summary>
        Image GetRowIcon(string source) => new Image()
        {
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
        }.Action(s =>
        {
            s.WidthRequest = SharelinkApp.Size.GetSize(new List<double> { 55, 55, 44, 44 });
            s.HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 55, 55, 44, 44 });
            s.Aspect = Aspect.AspectFit;
            s.Source = source;
        });

        /// <summary>
        /// Puts the icon and label stack and the button into the same single-star cell of a
        /// one-column grid.
        /// </summary>
        Grid GetRowGrid(Image img, View v, MenuOptionButton btn)
        {
            var stackContent = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = SharelinkApp.Size.GetSize(new List<Thickness> { new Thickness(30, 0, 20, 0), new Thickness(30, 0, 20, 0), new Thickness(20, 0, 10, 0), new Thickness(20, 0, 10, 0) })
            }.Action(s =>
            {
                s.Children.Add(img);
                s.Children.Add(v);
            });
            var g = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = 0,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 100, 100, 100, 100 })
            };
            // The single star column makes both children span the full row width.
            g.ColumnDefinitions.Add(
                new ColumnDefinition() { Width = GridLength.Star });
            g.Children.Add(stackContent);
            // The button is added last, so it sits on top of the content. Because it is
            // transparent, the label shows through while the button receives taps anywhere in the
            // row.
            g.Children.Add(btn);
            return g;
        }
        /// <summary>
        /// Creates the label with empty text and sets the real text afterwards, with left-aligned,
        /// vertically centred text and the same 5-unit left margin at every size.
        /// </summary>
        SharelinkLabel GetButtonLabel(string text) => SharelinkApp.Labels.GetLabel(string.Empty, Color.Black, FontAttributes.None, SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Small, NamedSize.Medium), null).Action(s =>
        {
            s.Text = text;
            s.HorizontalTextAlignment = TextAlignment.Start;
            s.VerticalTextAlignment = TextAlignment.Center;
            s.HorizontalOptions = LayoutOptions.Start;
            s.VerticalOptions = LayoutOptions.Center;
            s.Margin = SharelinkApp.Size.GetSize(new List<Thickness> { new Thickness(5, 0, 0, 0), new Thickness(5, 0, 0, 0), new Thickness(5, 0, 0, 0), new Thickness(5, 0, 0, 0) });
        });

        /// <summary>
        /// Marks the view model as showing a popup. This is skipped for the bool-constructed page,
        /// which has no view model.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (_vm != null)
            {
                _vm.IsPopupBeingDisplayed = true;
            }
        }

        /// <summary>
        /// Clears the view model flag set in OnAppearing, again only when a view model exists.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (_vm != null)
            {
                _vm.IsPopupBeingDisplayed = false;
            }
        }
    }
}
