/*
 * Builds the dark header strip of the media option page: a profile icon, the signed-in user's name
 * over their role, the current access mode, and a settings icon that opens the options popup. The
 * name label starts from the login name and follows later UserName changes in settings, while the
 * role and access mode labels are bound to the device credentials and model through converters.
 * Each DiscoveredDeviceModelMessage rebinds the access mode label on the main thread, using the
 * message's model as the converter parameter. Tapping the settings icon pushes a new
 * PopupMenuOptionsPage unless the static IsOpen flag says one is already open.
 */
using System;
using System.Collections.Generic;
using Lanterex.Forms;
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Lanterex.Platform.Messaging;
using Rg.Plugins.Popup.Pages;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Infrastructure.Views.Converters;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Provides the header view with the user, role and access mode.
    /// </summary>
    class MediaOptionTopViewGrid : Grid
    {
        /// <summary>
        /// View model shared with the popup menu and the source of the device credentials and model
        /// that the labels bind to.
        /// </summary>
        readonly MediaOptionPageViewModel Vm;
        /// <summary>
        /// Kept in a field so the binding rebuilt in OnDeviceUpdated reuses the same converter
        /// instance as the constructor's binding.
        /// </summary>
        readonly AccessModeEnumValueToTextConverter _accessModeConverter;

        /// <summary>
        /// Popup built in the constructor; each tap that opens the menu replaces it with a new
        /// instance before pushing.
        /// </summary>
        PopupMenuOptionsPage _popupMenuOptionsPage;
        /// <summary>
        /// Held in a field because OnDeviceUpdated replaces its Text binding after construction.
        /// </summary>
        SharelinkLabel _accessMode;
        private Button ellipsisButton;
        private Image _settingsIcon;

        /// <summary>
        /// Initializes a new instance of the <see cref="Sharelink.Infrastructure.Views.MediaOptionTopViewGrid"/> class.
        /// </summary>
        public MediaOptionTopViewGrid(MediaOptionPageViewModel viewModel)
        {
            this.Vm = viewModel;
            this._popupMenuOptionsPage = new PopupMenuOptionsPage(this.Vm);

            // GetSize picks one of four per-size values; all four are 75 here, so the header
            // requests 75 whichever entry is chosen.
            HeightRequest = SharelinkApp.Size.GetSize(new List<double>
            {
                75, 75, 75, 75
            });
            ColumnSpacing = 0;
            RowSpacing = 0;
            Padding = 0;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = SharelinkApp.GetColor("PrimaryDarkNavigationHeader");
            // The Auto columns hold the profile and settings icons at their own widths, and the
            // rest is split 2:1 between the name stack and the access mode, so 300 leftover units
            // give 200 and 100.
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition {Width = GridLength.Auto},
                new ColumnDefinition {Width = new GridLength(2, GridUnitType.Star)},
                new ColumnDefinition {Width = GridLength.Star},
                new ColumnDefinition {Width = GridLength.Auto}
            };

            // Passes (48, 40), so GetImage sizes the icon 48 square on a tablet and 40 square on
            // other idioms.
            var smartIcon = GetImage("icn_toolbar_profile.png", new Tuple<int, int>(48, 40));
            smartIcon.Margin = SharelinkApp.Size.GetSize(new List<Thickness>
            {
                new Thickness(15, 10, 0, 7),
                new Thickness(15, 10, 0, 7),
                new Thickness(15, 10, 0, 7),
                new Thickness(15, 10, 0, 7)
            });
            smartIcon.HorizontalOptions = LayoutOptions.Start;
            smartIcon.VerticalOptions = LayoutOptions.Center;

            // GetNamedSize chooses from four entries: Medium for the first two and Small for the
            // last two.
            var appNameSize = SharelinkApp.Font.GetNamedSize(typeof(Label),
                    new List<NamedSize>
                    {
                        NamedSize.Medium,
                        NamedSize.Medium,
                        NamedSize.Small,
                        NamedSize.Small
                    });
            var user = SharelinkApp.Labels.GetLabel(string.Empty, Color.White,
                FontAttributes.Bold, appNameSize);
            // Initial text comes from the login; the handler below overwrites it only when
            // settings raise a change for UserName.
            user.Text = Locator.Current.Login.Name;
            user.Opacity = .4;

            user.HorizontalOptions = LayoutOptions.Start;
            user.VerticalOptions = LayoutOptions.Center;
            // Long names are shortened in the middle so both ends stay visible.
            user.LineBreakMode = LineBreakMode.MiddleTruncation;
            Settings.Current.PropertyChanged += (s, e) =>
            {
                // Any other settings property change leaves the label untouched.
                if (string.Compare(e.PropertyName, "UserName") == 0)
                {
                    user.Text = Settings.Current.UserName;
                }
            };
            var roleSize = SharelinkApp.Font.GetNamedSize(typeof(Label),
                new List<NamedSize>
                {
                    NamedSize.Small,
                    NamedSize.Small,
                    NamedSize.Micro,
                    NamedSize.Micro
                });
            var role = SharelinkApp.Labels.GetLabel(string.Empty, Color.White,
                FontAttributes.None, roleSize);
            role.VerticalOptions = LayoutOptions.Center;
            // Shows the credentials' Role through a converter; the binding source is the
            // Credentials object present at construction time.
            role.SetBinding(Label.TextProperty, new Binding("Role", source: Vm.MayLakeDevice.Credentials,
                converter: new RoleEnumValueToTextConverter()));

            _accessModeConverter = new AccessModeEnumValueToTextConverter();
            _accessMode = SharelinkApp.Labels.GetLabel(string.Empty, Color.White,
                FontAttributes.None, roleSize);
            _accessMode.VerticalOptions = LayoutOptions.Center;
            _accessMode.HorizontalOptions = LayoutOptions.End;
            _accessMode.VerticalTextAlignment = TextAlignment.Center;
            _accessMode.HorizontalTextAlignment = TextAlignment.End;

            // The converter parameter starts as the same model object used as the binding source;
            // OnDeviceUpdated later swaps the parameter for a message's model.
            _accessMode.SetBinding(Label.TextProperty, new Binding("AccessMode", source:Vm.MayLakeDevice.Model,
                converter: _accessModeConverter, converterParameter: Vm.MayLakeDevice.Model));

            // Subscribes this grid to device model updates, which are handled by OnDeviceUpdated.
            CrossMessaging.Current.Register<DiscoveredDeviceModelMessage>(this, OnDeviceUpdated);
            var roleAndNameStack = new StackLayout()
            {
                Spacing = 0
            };
            // Top margin 13 and bottom margin 7 match the settings icon's vertical margins.
            roleAndNameStack.Margin = new Thickness(10, 13, 0, 7);
            roleAndNameStack.HorizontalOptions = LayoutOptions.FillAndExpand;
            roleAndNameStack.VerticalOptions = LayoutOptions.Center;
            roleAndNameStack.Children.Add(user);
            roleAndNameStack.Children.Add(role);
            var userStack = roleAndNameStack;

            // All four children sit in row 0, one per column in the order defined above; reading
            // SettingsIcon here builds the icon and attaches its tap handler.
            Children.Add(smartIcon, 0, 0);
            Children.Add(userStack, 1, 0);
            Children.Add(_accessMode, 2, 0);
            Children.Add(SettingsIcon, 3, 0);
        }

       /// <summary>
       /// The rebinding is posted to the main thread so the label change runs on the UI thread
       /// whatever thread delivers the message. The old binding is removed first so only the new
       /// one drives Text. The source stays Vm.MayLakeDevice.Model; only the converter parameter
       /// becomes the message's model.
       /// </summary>
       void OnDeviceUpdated(DiscoveredDeviceModelMessage message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _accessMode.RemoveBinding(Label.TextProperty);
                _accessMode.SetBinding(Label.TextProperty, new Binding("AccessMode", source: Vm.MayLakeDevice.Model,
                    converter: _accessModeConverter, converterParameter: message.Model));
            });
        }

        static double GetImageSquareDimensions()
        {
            if (Device.Idiom == TargetIdiom.Tablet)
                return 40;

            return 32;
        }

        /// <summary>
        /// Item1 of t is the tablet size and Item2 is the size for other idioms. Width and height
        /// get the same value on every platform, so (48, 40) yields 48×48 on a tablet and 40×40 on
        /// a phone. Without t, (20, 16) is used.
        /// </summary>
        Image GetImage(string source, Tuple<int, int> t = null)
        {
            if (t == null)
                t = new Tuple<int, int>(20, 16);

            // AspectFit keeps the picture's proportions inside that square box.
            var img = new Image
            {
                Source = source,
                WidthRequest = new Func<int>(() => Device.Idiom != TargetIdiom.Tablet ? (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? t.Item2 : t.Item2) : CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? t.Item1 : t.Item1)(),
                HeightRequest = new Func<int>(() => Device.Idiom != TargetIdiom.Tablet ? (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? t.Item2 : t.Item2) : CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? t.Item1 : t.Item1)(),
                Aspect = Aspect.AspectFit
            };

            return img;
        }

        Button EllipsisButton
        {
            get
            {
                if (ellipsisButton == null)
                {
                    ellipsisButton = new DiscoveryFilterButton
                    {
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };

                    ellipsisButton.Clicked += async (s, e) =>
                    {
                        if (!PopupMenuOptionsPage.IsOpen)
                        {
                            PopupMenuOptionsPage.IsOpen = true;
                            if (_popupMenuOptionsPage != null)
                            {
                                _popupMenuOptionsPage = null;
                                _popupMenuOptionsPage = new PopupMenuOptionsPage(Vm);
                            }

                           await Sharelink.Infrastructure.Toolkit.Services.NavigationService.PushPopupAsync(_popupMenuOptionsPage);
                        }
                    };
                }

                return ellipsisButton;
            }
        }

        /// <summary>
        /// Created lazily on first read, which happens in the constructor; later reads return the
        /// same image, so the tap recognizer is attached once.
        /// </summary>
        Image SettingsIcon
        {
            get
            {
                if (_settingsIcon == null)
                {
                    _settingsIcon = GetImage("icn_tab_ellipsis.png", new Tuple<int, int>(40, 32));
                    _settingsIcon.Margin = new Thickness(0, 13, 15, 7);
                    _settingsIcon.Aspect = Aspect.AspectFit;
                    _settingsIcon.HorizontalOptions = LayoutOptions.End;
                    _settingsIcon.VerticalOptions = LayoutOptions.Center;

                    var tap = new TapGestureRecognizer();
                    tap.Tapped += OnSettingsIconTapped;
                    _settingsIcon.GestureRecognizers.Add(tap);
                }

                return _settingsIcon;
            }
        }

        /// <summary>
        /// The static IsOpen flag is set before the push, so another tap is ignored while a popup
        /// is marked open. Each accepted tap discards the previous page and pushes a new one built
        /// from Vm. The push is started without awaiting, so the handler returns before the popup
        /// appears.
        /// </summary>
        void OnSettingsIconTapped(object sender, EventArgs e)
        {
            if (!PopupMenuOptionsPage.IsOpen)
            {
                PopupMenuOptionsPage.IsOpen = true;
                if (_popupMenuOptionsPage != null)
                {
                    _popupMenuOptionsPage = null;
                    _popupMenuOptionsPage = new PopupMenuOptionsPage(Vm);
                }

                Sharelink.Infrastructure.Toolkit.Services.NavigationService.PushPopupAsync(_popupMenuOptionsPage);
            }
        }
    }
}
