/*
 * Shows one discovered device as a tappable card. The card has a host name and address, a header
 * icon, a favorite icon and a default icon, and a connection-count badge drawn over a group icon
 * with a busy spinner. A transparent gradient button covers the whole card and passes its touch
 * events on to subscribers. The constructor sets CardGrid as Content, and each subview getter
 * builds its element the first time it is read. Bindings against the inherited binding context
 * supply most text and visibility. OnDeviceUpdated and the grid's opacity PropertyChanging handler
 * also write the labels and icons directly, and both skip their work while the main page is a
 * navigation page rooted at MediaOptionPage.
 */
using System;
using System.Collections.Generic;
using Lanterex.Forms.Controls;
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Sharelink.Data.Abstractions.ViewModels;
using Xamarin.Forms;
using Sharelink.Data.Abstractions.Model;
using static Sharelink.Data.Abstractions.Icons;
using Sharelink.Infrastructure;
using Rg.Plugins.Popup.Extensions;
using Sharelink.Plugin;
using Sharelink.Plugin.Utility;
using Sharelink.Infrastructure.Views.Controls;

namespace Sharelink.Infrastructure.Views
{
    public class DiscoveryCardContentView : ContentView
    {
        #region Private Fields

        private SharelinkLabel _ipLabel;
        private SharelinkLabel _hostNameLabel;
        private Image _headerIcon;
        private Image _favoriteIcon;
        private Image _defaultIcon;
        private StackLayout _ipAndHostLayout;
        private Grid _connectedCountGrid;
        private SharelinkLabel _connectedCountLabel;
        private Image _badgeIcon;
        private Image _profileUser;
        private Grid _cardGrid;
        private Grid _badgeGrid;

        /// <summary>
        /// Backing delegates for the public events, combined and removed by the custom add/remove
        /// accessors and raised by the private On* methods.
        /// </summary>
        ExtendedButton actionButton;
        EventHandler clickedEventHandler;
        EventHandler longClickEventHandler;
        EventHandler downEventHandler;
        EventHandler upEventHandler;

        private ActivityIndicator _busyIndicator;

        #endregion

        #region Public Properties

        /// <summary>
        /// Assigned only from the binding context; a later null or non-matching context leaves the
        /// previous view model in place.
        /// </summary>
        protected IDiscoveredDeviceViewModel Vm { get; set; }

        #endregion

        #region Public EventHandlers
        /// <summary>
        /// Up, Down and LongPressed fire only on iOS, because ActionButton hooks the matching
        /// button events only on that platform.
        /// </summary>
        public event EventHandler Up
        {
            add => upEventHandler += value;
            remove => upEventHandler -= value;
        }

        public event EventHandler Down
        {
            add => downEventHandler += value;
            remove => downEventHandler -= value;
        }

        public event EventHandler LongPressed
        {
            add => longClickEventHandler += value;
            remove => longClickEventHandler -= value;
        }

        private void OnUp(object sender, EventArgs e)
        {
            // The sender is replaced with this card, so subscribers receive the card and not the
            // inner ExtendedButton.
            upEventHandler?.Invoke(this, e);
        }

        private void OnDown(object sender, EventArgs e)
        {
            downEventHandler?.Invoke(this, e);
        }

        private void OnLongPressed(object sender, EventArgs e)
        {
            longClickEventHandler?.Invoke(this, e);
        }

        public event EventHandler Clicked
        {
            add => clickedEventHandler += value;
            remove => clickedEventHandler -= value;
        }

        /// <summary>
        /// Clicked is hooked on every platform, unlike the press and long-press events.
        /// </summary>
        private void OnClicked(object sender, EventArgs e)
        {
            clickedEventHandler?.Invoke(this, e);
        }
        #endregion
        #region Constructor

        public DiscoveryCardContentView()
        {
            // The handler is attached before Content is built, so Vm is captured whenever a device
            // view model becomes the binding context.
            BindingContextChanged += SubscribeToBindingContextChanged;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.StartAndExpand;
            // Reading CardGrid builds the whole visual tree in one pass, because its getter reads
            // each lazily created subview getter.
            Content = CardGrid;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Refreshes this card from a device message, matching on MacAddress with a case-sensitive
        /// string.Compare. Two null addresses also compare equal. The UI work is queued to the main
        /// thread, so the checks and assignments inside run later.
        /// </summary>
        public void OnDeviceUpdated(DiscoveredDeviceMessage x)
        {
            // Only a message whose model has the same MAC address as this card's view model is
            // applied. A message that arrives before a binding context has been set is ignored.
            if (Vm != null && string.Compare(Vm.Model.MacAddress, x.Model.MacAddress) == 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // Leaves the card untouched while the media options page is the navigation
                        // root.
                        if (Application.Current.MainPage is NavigationPage && ((NavigationPage)Application.Current.MainPage).RootPage.GetType() == typeof(MediaOptionPage))
                            return;
                        _hostNameLabel.Text = x.Model.HostName;
                        _ipLabel.Text = x.Model.AddressField;

                        int badgeCount = 0;
                        int.TryParse(x.Model.ConnectionCount, out badgeCount);

                        ConnectedCountLabel.Text = string.Empty;

                        // The group icon is swapped only when its current source is a
                        // FileImageSource whose file name differs from the message's view model
                        // value, for example "a.png" replaced by "b.png". A null or non-file
                        // source is left alone.
                        if (ProfileUserIcon.Source != null)
                        {
                            var src = ProfileUserIcon.Source as FileImageSource;
                            if (src != null)
                            {
                                if (string.Compare(src.File, x.Vm.ProfileGroupIcon) != 0)
                                {
                                    // The string is turned into an ImageSource by the
                                    // Xamarin.Forms implicit conversion.
                                    ProfileUserIcon.Source = x.Vm.ProfileGroupIcon;
                                }
                            }
                        }

                        if (BadgeIcon.Source != null)
                        {
                            var src = BadgeIcon.Source as FileImageSource;
                            if (src != null)
                            {
                                if (string.Compare(src.File, x.Vm.ConnectionCountBadgeIcon) != 0)
                                {
                                    BadgeIcon.Source = x.Vm.ConnectionCountBadgeIcon;
                                }
                            }
                        }

                        // The label ends up showing the raw ConnectionCount string, whatever the
                        // parse above produced.
                        ConnectedCountLabel.Text = x.Model.ConnectionCount; 

                        if (Vm != null)
                        {
                            // Marks the device as connectable, which decides the branch the grid's
                            // opacity handler takes on its next run.
                            Vm.CanConnect = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception is logged and swallowed, so any steps after the failing one
                        // are skipped for this message.
                        CrossUtility.Current.DebugLogger.Error(ex);
                    }
                });
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Stores the new binding context as Vm only when it is an IDiscoveredDeviceViewModel;
        /// otherwise Vm keeps its previous value.
        /// </summary>
        void SubscribeToBindingContextChanged(object sender, EventArgs args)
        {
            IDiscoveredDeviceViewModel newViewModel = null;

            if (sender is View v)
            {
                newViewModel = v.BindingContext as IDiscoveredDeviceViewModel;
            }

            if (newViewModel == null)
                return;

            Vm = newViewModel;
        }

        GradientBackground GetBackground()
        {
            // ARGB hex values: the common color is white with zero alpha (fully transparent), and
            // start and end are the same blue at alpha 0x40 (about 25%) and 0x60 (about 38%).
            var commonColor = Color.FromHex("#00FFFFFF");
            var start = Color.FromHex("#400058B8");
            var end = Color.FromHex("#600058B8");

            // The first gradient uses the transparent color for all three stops; the second goes
            // start, start, end, so the blue deepens only toward the last stop.
            return GradientBackground.Create(Gradient.Create(commonColor, commonColor, commonColor),
                                             Gradient.Create(start, start, end));
        }
        #endregion

        #region Subviews
        /// <summary>
        /// Created once, so each handler below is subscribed exactly once for the life of the card.
        /// </summary>
        ExtendedButton ActionButton
        {
            get
            {
                if (actionButton == null)
                {
                    actionButton = new ExtendedButton()
                    {
                        BorderColor = Color.Transparent,
                        BackgroundColor = Color.Transparent,
                        BackgroundGradient = GetBackground(),
                        CornerRadius = 0,
                        BorderWidth = 1.5,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand

                    };
                    // Tap forwarding works on all platforms.
                    actionButton.Clicked += OnClicked;

                    if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
                    {
                        actionButton.LongPressed += OnLongPressed;
                        actionButton.Pressed += OnDown;
                        actionButton.Released += OnUp;
                    }
                }

                return actionButton;
            }
        }

        ActivityIndicator BusyIndicator
        {
            get
            {
                if (_busyIndicator == null)
                {
                    _busyIndicator = new ActivityIndicator
                    {
                        BackgroundColor = Color.Transparent,
                        Color = Color.DarkSlateGray,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        HeightRequest = SharelinkApp.BusyIndicators.SmallHeight,
                        WidthRequest = SharelinkApp.BusyIndicators.SmallWidth,
                        IsVisible = true,
                        IsEnabled = true,
                        IsRunning = true

                    };

                    // The three initial true values last only until a binding context supplies
                    // IsBusy; after that, running, enabled and visible all follow that one
                    // property.
                    _busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
                    _busyIndicator.SetBinding(ActivityIndicator.IsEnabledProperty, "IsBusy");
                    _busyIndicator.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy");
                }

                return _busyIndicator;
            }
        }

        /// <summary>
        /// A card 78 units high with five columns: header icon, a star-sized text column, count
        /// grid, favorite icon and default icon. The three icon columns come from
        /// GetCustomColumnDefinitionForIcon.
        /// </summary>
        public Grid CardGrid
        {
            get
            {
                if (_cardGrid == null)
                {
                    _cardGrid = new Grid
                    {
                        HeightRequest = 78,
                        BackgroundColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.StartAndExpand,

                        ColumnSpacing = SharelinkApp.Size.GetSize(10d, 20d),
                        RowSpacing = 0,
                        Padding = SharelinkApp.Size.GetSize<Thickness>(new List<Thickness>{new Thickness(10,0,10,0),
                                                                   new Thickness(10,0,10,0),
                                                                   new Thickness(6,0,6,0),
                                                                   new Thickness(6,0,6,0)}),
                        ColumnDefinitions =
                        {
                            GetCustomColumnDefinitionForIcon(),
                            new ColumnDefinition{ Width = GridLength.Star },
                            GetCustomColumnDefinitionForIcon(),
                            GetCustomColumnDefinitionForIcon(),
                            GetCustomColumnDefinitionForIcon()
                        }
                    };

                    // Each element sits in row 0, in the column matching the order of the column
                    // definitions above.
                    _cardGrid.Children.Add(HeaderIcon, 0, 0);
                    _cardGrid.Children.Add(IpAndHostLayout, 1, 0);
                    _cardGrid.Children.Add(ConnectedCountGrid, 2, 0);
                    _cardGrid.Children.Add(FavoriteIcon, 3, 0);
                    _cardGrid.Children.Add(DefaultIcon, 4, 0);                 

                    // Spans columns 0 to 4 of row 0. It is added last, so it is drawn above the
                    // other children and receives their touches.
                    _cardGrid.Children.Add(ActionButton, 0, 5, 0, 1);

                    // Card opacity comes from Relationship through the shared converter, and
                    // changes to it drive the handler below.
                    _cardGrid.SetBinding(VisualElement.OpacityProperty, "Relationship", BindingMode.OneWay, DiscoveryFilterContainer.NotReachableConverter);

                    // PropertyChanging runs before the new opacity is stored, so the handler reads
                    // the view model state as it is at that moment.
                    _cardGrid.PropertyChanging += (s, e) =>
                    {
                        if (Application.Current.MainPage is NavigationPage && ((NavigationPage)Application.Current.MainPage).RootPage.GetType() == typeof(MediaOptionPage))
                            return;
                        var g = s as Grid;
                        if ("Opacity" == e.PropertyName)
                        {
                            // The grid inherits this view's binding context, so this is normally
                            // the same object as Vm.
                            var vm = g.BindingContext as IDiscoveredDeviceViewModel;
                            if (vm == null)
                                return;

                            // Example: ConnectionCount "3" with CanConnect true gives the
                            // has-participants icon, the orange badge and the text "3". A value of
                            // "0" or unparsable text gives the no-participants icon, the empty
                            // image and an empty label. With CanConnect false, only the label and
                            // the group icon are reset and the badge image is kept.
                            if (!vm.CanConnect)
                            {
                                ConnectedCountLabel.Text = string.Empty;
                                ProfileUserIcon.Source = Row.CC_ReachableNoParticipants;
                            }
                            else
                            {
                                ConnectedCountLabel.Text = string.Empty;

                                int badgeCount = 0;
                                int.TryParse(vm.Model.ConnectionCount, out badgeCount);

                                ProfileUserIcon.Source = badgeCount > 0 ? Row.CC_ReachableHasParticipants : Row.CC_ReachableNoParticipants;
                                BadgeIcon.Source = badgeCount > 0 ? Row.CC_OrangeBadge : Row.DefaultNoImage;
                                ConnectedCountLabel.Text = badgeCount > 0 ? badgeCount.ToString() : string.Empty;
                            }
                        }
                    };
                }

                return _cardGrid;
            }
        }

        BoxView GetBoxView(Color c)
        {
            return new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = c
            };
        }

        /// <summary>
        /// Icon columns are 40 units wide on tablets and desktops and 32 on phones. The lambda runs
        /// immediately, so the idiom is read once, when the definition is created.
        /// </summary>
        ColumnDefinition GetCustomColumnDefinitionForIcon()
        {
            return new ColumnDefinition
            {
                Width = new GridLength((new Func<double>(() =>
                {
                    return Device.Idiom != TargetIdiom.Phone ? 40 : 32;
                })).Invoke(), GridUnitType.Absolute)
            };
        }

        Image BadgeIcon
        {
            get
            {
                if (_badgeIcon == null)
                {
                    // The badge is shown only while AtLeastOneConnected is true on the binding
                    // context.
                    _badgeIcon = SharelinkApp.Images.GetImage("ConnectionCountBadgeIcon", new Tuple<int, int>(20, 16));
                    _badgeIcon.HorizontalOptions = LayoutOptions.Center;
                    _badgeIcon.VerticalOptions = LayoutOptions.Center;
                    _badgeIcon.SetBinding(VisualElement.IsVisibleProperty, "AtLeastOneConnected");
                }

                return _badgeIcon;
            }
        }

        Image ProfileUserIcon
        {
            get
            {
                if (_profileUser == null)
                {
                    _profileUser = SharelinkApp.Images.GetImage("ProfileGroupIcon", new Tuple<int, int>(40, 32));
                    // Hidden while busy, so the group icon and the busy spinner that shares its
                    // cell never show together.
                    _profileUser.SetBinding(VisualElement.IsVisibleProperty, "IsNotBusy");
                }

                return _profileUser;
            }
        }

        StackLayout IpAndHostLayout
        {
            get
            {
                if (_ipAndHostLayout == null)
                {
                    _ipAndHostLayout = new StackLayout()
                    {
                        Padding = 0,
                        Spacing = 0,
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };

                    _ipAndHostLayout.Children.Add(HostNameLabel);
                    _ipAndHostLayout.Children.Add(IPLabel);
                }

                return _ipAndHostLayout;
            }
        }

        Grid ConnectedCountGrid
        {
            get
            {
                if (_connectedCountGrid == null)
                {
                    _connectedCountGrid = new Grid
                    {
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        BackgroundColor = Color.Transparent,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Star }
                        },
                        RowDefinitions =
                        {
                            new RowDefinition { Height = GridLength.Star },
                        }
                    };

                    // All three children share cell 0,0 and are layered in add order: the group
                    // icon at the bottom, then the badge, then the spinner on top.
                    _connectedCountGrid.Children.Add(ProfileUserIcon, 0, 0);
                    _connectedCountGrid.Children.Add(BadgeGrid, 0, 0);
                    _connectedCountGrid.Children.Add(BusyIndicator, 0, 0);
                }

                return _connectedCountGrid;
            }
        }

        Grid BadgeGrid
        {
            get
            {
                if (_badgeGrid == null)
                {
                    // End alignment on both axes pins the badge to the bottom-right corner of the
                    // group icon's cell.
                    _badgeGrid = new Grid
                    {
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        Padding = 0,
                        BackgroundColor = Color.Transparent,
                        VerticalOptions = LayoutOptions.End,
                        HorizontalOptions = LayoutOptions.End,
                        ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                        RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Star },
                    }
                    };

                    _badgeGrid.Children.Add(BadgeIcon, 0, 0);
                    // Added after the icon, so the count text is drawn over the badge image.
                    _badgeGrid.Children.Add(ConnectedCountLabel, 0, 0);
                    // The whole badge is hidden while busy, in step with the group icon and the
                    // count label.
                    _badgeGrid.SetBinding(VisualElement.IsVisibleProperty, "IsNotBusy");
                }

                return _badgeGrid;
            }
        }

        SharelinkLabel ConnectedCountLabel
        {
            get
            {
                if (_connectedCountLabel == null)
                {
                    // The text is bound to Model.ConnectionCount, and OnDeviceUpdated and the
                    // opacity handler also assign Text directly.
                    _connectedCountLabel = SharelinkApp.Labels.GetLabel("Model.ConnectionCount", Color.Black, FontAttributes.None, NamedSize.Micro);
                    _connectedCountLabel.HorizontalOptions = LayoutOptions.Center;
                    _connectedCountLabel.VerticalOptions = LayoutOptions.Center;

                }

                // Unlike the other getters, this visibility binding is applied on every read of
                // the property, not only when the label is created.
                _connectedCountLabel.SetBinding(VisualElement.IsVisibleProperty, "IsNotBusy");

                return _connectedCountLabel;

            }
        }

        Image HeaderIcon
        {
            get
            {
                if (_headerIcon == null)
                {
                    // The header icon fills the first column, which is sized by
                    // GetCustomColumnDefinitionForIcon.
                    _headerIcon = SharelinkApp.Images.GetImage("DiscoveryMethodIcon", new Tuple<int, int>(40, 32));
                }

                return _headerIcon;
            }
        }

        SharelinkLabel IPLabel
        {
            get
            {
                if (_ipLabel == null)
                {
                    _ipLabel = SharelinkApp.Labels.GetLabel("Model.AddressField", Color.Black, FontAttributes.None);
                    // Middle truncation keeps both ends of a long address visible and drops
                    // characters from its middle.
                    _ipLabel.LineBreakMode = LineBreakMode.MiddleTruncation;
                }

                return _ipLabel;
            }
        }

        SharelinkLabel HostNameLabel
        {
            get
            {
                if (_hostNameLabel == null)
                {
                    // The host name is bold and stacked above the address label in
                    // IpAndHostLayout.
                    _hostNameLabel = SharelinkApp.Labels.GetLabel("Model.HostName", Color.Black, FontAttributes.Bold);
                    _hostNameLabel.LineBreakMode = LineBreakMode.MiddleTruncation;
                }

                return _hostNameLabel;
            }
        }

        Image FavoriteIcon
        {
            get
            {
                if (_favoriteIcon == null)
                {
                    // The favorite icon fills column 3; nothing in this view changes it after
                    // creation.
                    _favoriteIcon = SharelinkApp.Images.GetImage("FavoritesIcon", new Tuple<int, int>(40, 32));
                }

                return _favoriteIcon;
            }

        }

        Image DefaultIcon
        {
            get
            {
                if (_defaultIcon == null)
                {
                    // The default icon fills column 4, the rightmost column, and is likewise never
                    // updated here.
                    _defaultIcon = SharelinkApp.Images.GetImage("DefaultIcon", new Tuple<int, int>(40, 32));
                }

                return _defaultIcon;
            }
        }
        #endregion
    }
}
