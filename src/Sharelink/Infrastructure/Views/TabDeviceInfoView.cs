/*
 * Builds the device-information tab: a three-row grid with the connected device's subtitle, icon,
 * host name and address above two buttons, one to leave the session and one to end it for
 * everyone. InitializeView must run first, because it selects the tab's view model and every
 * control getter reads Vm while building. Assigning Content then builds the whole tree from
 * MainContents down through IpAndHostLayout, the labels and the buttons, and each control is
 * cached in its backing field after the first read. Both button handlers show a busy popup,
 * dispose the current data parent through the locator and replace the main page with the PIN page
 * or the discovery page, depending on the WorkflowConnection setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Plugin;
using Sharelink.Plugin.Abstractions;
using Lanterex.Forms.Controls;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.Views.Controls;
using Lanterex.Platform;
using ImageButton = Lanterex.Forms.Controls.ImageButton;

namespace Sharelink.Infrastructure.Views
{
    class TabDeviceInfoView : TabOptionViewBase
    {
        #region VIEW MODEL

        /// <summary>
        /// Set only by InitializeView. The handlers cast it to ViewModelBase, so the selected tab
        /// view model must derive from that type.
        /// </summary>
        protected IDeviceInfoTabViewModel Vm { get; private set; }
        #endregion

        private ImageButton _disconnectFromDeviceButton;
        private ImageButton _disconnectEveryoneEndSessionButton;
        private Grid _mainContents;
        private SharelinkLabel _ipLabel;
        private SharelinkLabel _hostNameLabel;
        private StackLayout _ipAndHostLayout;

        #region CONSTRUCTOR(S)

        #endregion CONSTRUCTOR(S)


        #region INITIALIZE

        public override void InitializeView()
        {
            // Takes the first tab in the parent's collection that implements
            // IDeviceInfoTabViewModel. If there is none, Vm is null and building MainContents on
            // the next line throws when a getter reads Vm.
            Vm = ParentVm.TabCollection.Where(p => p is IDeviceInfoTabViewModel).FirstOrDefault() as IDeviceInfoTabViewModel;


            // Inherited by children that have no BindingContext of their own, so the subtitle
            // label's "SubTitle" binding resolves against Vm.
            BindingContext = Vm;
            // Reading MainContents here builds and caches the full control tree, so Vm must
            // already be assigned.
            Content = MainContents;
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// The button's BindingContext is the matching share option rather than Vm, so its "Title"
        /// and "StopCommand" bindings resolve against that option.
        /// </summary>
        private ImageButton DisconnectFromDeviceButton
        {
            get
            {
                if (_disconnectFromDeviceButton == null)
                {
                    // Uses the first share option of the DisconnectMyDeviceFromSession kind. The
                    // as-cast yields null if there is no such option or it does not implement the
                    // interface.
                    var dsfSource = Vm.ShareOptions
                        .Where(s => s.ShareableType == ShareActionType.DisconnectMyDeviceFromSession)
                        .FirstOrDefault() as IDisconnectMyDeviceFromSession;

                    _disconnectFromDeviceButton = new ImageButton()
                    {
                        TextColor = Color.White,
                        BindingContext = dsfSource,
                        Image = null,
                        BorderWidth = 2,
                        BackgroundGradient = SharelinkApp.GetBackground(),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        HeightRequest = Lanterex.Forms.ViewExtensions.ResolveSize(70d, 70d, 38d, 38d)
                    };

                    //This sets the size to what is defined per OS
                    Lanterex.Forms.ViewExtensions.SetValue(_disconnectFromDeviceButton, ImageButton.FontSizeProperty,
                        new Lanterex.Forms.Controls.PlatformSizeFactor<NamedSize>(NamedSize.Medium, NamedSize.Medium, NamedSize.Small, NamedSize.Small));

                    // Leaving the session and navigating away is done by this handler. Any bound
                    // StopCommand is separate from it.
                    _disconnectFromDeviceButton.Clicked += OnDisconnectFromDeviceHandler;
                    // With no matching share option the bindings are skipped, so the button shows
                    // no bound text or command but still runs the Clicked handler.
                    if (dsfSource != null)
                    {
                        _disconnectFromDeviceButton.SetBinding(ImageButton.CommandProperty, "StopCommand");
                        _disconnectFromDeviceButton.SetBinding(ImageButton.TextProperty, "Title");
                    }


                }

                return _disconnectFromDeviceButton;
            }
        }

        /// <summary>
        /// The same pattern as the first button, but drawn as a transparent outlined button, and
        /// its visibility is tied to the parent view model.
        /// </summary>
        private ImageButton DisconnectEveryoneEndSessionButton
        {
            get
            {
                if (_disconnectEveryoneEndSessionButton == null)
                {
                    var source = Vm.ShareOptions
                        .Where(s => s.ShareableType == ShareActionType.EndPresentationAndDisconnectEveryone)
                        .FirstOrDefault() as IEndPresentationAndDisconnectEveryone;

                    _disconnectEveryoneEndSessionButton = new ImageButton()
                    {
                        TextColor = Color.White,
                        BindingContext = source,
                        BackgroundGradient = null,
                        BackgroundColor = Color.Transparent,
                        BorderColor = Color.White,
                        BorderWidth = 2,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        HeightRequest = Lanterex.Forms.ViewExtensions.ResolveSize(70d, 70d, 38d, 38d)
                    };

                    //This sets the size to what is defined per OS
                    Lanterex.Forms.ViewExtensions.SetValue(_disconnectEveryoneEndSessionButton, ImageButton.FontSizeProperty,
                        new Lanterex.Forms.Controls.PlatformSizeFactor<NamedSize>(NamedSize.Medium, NamedSize.Medium, NamedSize.Small, NamedSize.Small));

                    _disconnectEveryoneEndSessionButton.Clicked += OnDisconnectEveryoneEndSessionHandler;
                    if (source != null)
                    {
                        _disconnectEveryoneEndSessionButton.SetBinding(ImageButton.TextProperty, "Title");
                    }

                    // This binding names Vm.Parent as its source explicitly, so it applies even
                    // when source is null and does not depend on the button's BindingContext.
                    _disconnectEveryoneEndSessionButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSpecialUiElementsVisible", source: Vm.Parent));
                }

                return _disconnectEveryoneEndSessionButton;
            }
        }

        private Grid MainContents
        {
            get
            {
                if (_mainContents == null)
                {
                    // Three star rows share the height equally, so each row gets one third of the
                    // grid: row 0 holds the device info, row 1 the leave button and row 2 the
                    // end-session button.
                    _mainContents = new Grid()
                    {
                        RowSpacing = SharelinkApp.Size.GetSize(new List<double>()
                        {  5, 5,10, 10}),
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness>()
                        {
                            new Thickness(85,75, 85,75),
                            new Thickness(75,75,75,75),
                            new Thickness(50,40,50,40),
                            new Thickness(50,40,50,40)
                        }),
                        BackgroundColor = SharelinkApp.GetColor("PrimaryDark"),
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        RowDefinitions = new RowDefinitionCollection()
                        {
                            new RowDefinition(){ Height = GridLength.Star},
                            new RowDefinition(){ Height = GridLength.Star},
                            new RowDefinition(){ Height = GridLength.Star}
                        }
                    };

                    _mainContents.Children.Add(IpAndHostLayout, 0, 0);
                    _mainContents.Children.Add(DisconnectFromDeviceButton, 0, 1);
                    _mainContents.Children.Add(DisconnectEveryoneEndSessionButton, 0, 2);
                    // Subscribed once, when the grid is first built. The handler unsubscribes
                    // itself, so the row-height check runs only on the first size change.
                    _mainContents.SizeChanged += OnMainContentsSizeChanged;
                }

                return _mainContents;
            }
        }

        /// <summary>
        /// The label's text follows PasswordMaskMode. While masking is on, the address is never
        /// shown.
        /// </summary>
        private SharelinkLabel IPLabel
        {
            get
            {
                if (_ipLabel == null)
                {
                    string ip = string.Empty;
                    // The initial text stays empty while masking is on; otherwise the string
                    // "AddressField" is passed to GetLabel together with the model.
                    if (!Vm.DiscoveredDevice.Model.PasswordMaskMode)
                    {
                        ip = "AddressField";
                    }

                    // Registered before _ipLabel is assigned. This is harmless because the handler
                    // runs only on later property changes, after the assignment below. After such
                    // a change, Text is set directly to either empty or the model's IPAddress.
                    Vm.DiscoveredDevice.Model.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == nameof(Vm.DiscoveredDevice.Model.PasswordMaskMode))
                        {
                            _ipLabel.Text = Vm.DiscoveredDevice.Model.PasswordMaskMode ? string.Empty : Vm.DiscoveredDevice.Model.IPAddress;
                        }
                    };

                    // Uses the font size from the fs field, which a field initializer sets before
                    // any getter can run.
                    _ipLabel = SharelinkApp.Labels.GetLabel(ip, SharelinkApp.GetColor("LightPrimaryText"), FontAttributes.None, fs, Vm.DiscoveredDevice.Model);
                    _ipLabel.HorizontalTextAlignment = TextAlignment.Center;
                }

                return _ipLabel;
            }
        }

        private SharelinkLabel HostNameLabel
        {
            get
            {
                if (_hostNameLabel == null)
                {
                    _hostNameLabel = SharelinkApp.Labels.GetLabel("HostName", SharelinkApp.GetColor("LightPrimaryText"), FontAttributes.None, fs, Vm.DiscoveredDevice.Model);
                    _hostNameLabel.HorizontalTextAlignment = TextAlignment.Center;

                    // On phones the host name is shortened in the middle, so a long name keeps
                    // both its start and its end visible.
                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        _hostNameLabel.LineBreakMode = LineBreakMode.MiddleTruncation;
                    }
                }

                return _hostNameLabel;
            }
        }

        /// <summary>
        /// The children stack top to bottom: subtitle, connection icon, host name, then address.
        /// EndAndExpand pushes the stack toward the bottom of grid row 0, just above the buttons.
        /// </summary>
        private StackLayout IpAndHostLayout
        {
            get
            {
                if (_ipAndHostLayout == null)
                {
                    var connectLabel = new SharelinkLabel()
                    {
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontSize = SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Small, NamedSize.Medium),
                        TextColor = SharelinkApp.GetColor("PrimaryText"),
                        FontAttributes = FontAttributes.Italic,
                    };

                    // No BindingContext is set on this label, so "SubTitle" resolves against the
                    // inherited Vm.
                    connectLabel.SetBinding(Label.TextProperty, "SubTitle");

                    // The icon sets Vm as its BindingContext explicitly, and its source comes from
                    // the "ConnectedAsIcon" binding below.
                    var connectAsImage = new Image()
                    {
                        BindingContext = Vm,
                        Opacity = 0.5
                    };

                    Lanterex.Forms.ViewExtensions.SetValue(connectAsImage, VisualElement.WidthRequestProperty, new Lanterex.Forms.Controls.PlatformSizeFactor<double>(72, 72, 48, 48));
                    Lanterex.Forms.ViewExtensions.SetValue(connectAsImage, VisualElement.HeightRequestProperty, new Lanterex.Forms.Controls.PlatformSizeFactor<double>(72, 72, 48, 48));

                    connectAsImage.SetBinding(Image.SourceProperty, "ConnectedAsIcon");

                    _ipAndHostLayout = new StackLayout()
                    {
                        Padding = 0,
                        Spacing = 3,
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        Children =
                        {
                            connectLabel,
                            connectAsImage,
                            HostNameLabel,
                            IPLabel
                        }
                    };
                }

                return _ipAndHostLayout;
            }
        }


        #endregion PROPERTIES

        /// <summary>
        /// Returns a new BoxView on each call that fills its layout slot with colour c.
        /// </summary>
        private BoxView GetBox(Color c)
        {
            return new BoxView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = c
            };

        }

        #region EVENT HANDLERS

        /// <summary>
        /// Asks for confirmation first. Choosing "No" returns without any change of state.
        /// </summary>
        protected async void OnDisconnectEveryoneEndSessionHandler(object sender, EventArgs e)
        {
            var answer = await Application.Current.MainPage.DisplayAlert(
                   "Disconnect Everyone and End Session",
                   "Are you sure you want to end this presentation session?\n\nEnding the session will disconnect everyone from the ShareLink Pro device.",
                   "Yes", "No");

            if (answer)
            {
                ((Sharelink.Plugin.Abstractions.ViewModelBase)Vm).IsBusy = true;
                // The popup is pushed before the disconnect and page change and removed only after
                // the new main page is set, so the busy indicator covers the whole teardown.
                BusyPage = new PopupBusyIndicatorPage(Vm as Sharelink.Plugin.Abstractions.ViewModelBase, new ProgressBusyMessage() { Text = "Disconnecting..." });
                await NavigationService.PushPopupAsync(BusyPage, true);

                // Disconnects all content types and waits for that to finish before the data
                // parent is disposed.
                await Vm.Disconnect(ShareContentType.All);
                ((Sharelink.Plugin.Abstractions.ViewModelBase)Vm).IsBusy = false;
                Locator.Current.DisposeDataParent();

                // WorkflowConnection chooses the page the user lands on: the PIN page when it is
                // true, the discovery page otherwise.
                if (Sharelink.Data.Abstractions.Settings.Current.WorkflowConnection)
                {
                    await NavigationService.SetMainPage(Application.Current.MainPage.Navigation,
                            new AppNavigationPage(new ELSPinPage()), true, true);
                }
                else
                {
                    await NavigationService.SetMainPage(Application.Current.MainPage.Navigation,
                           new AppNavigationPage(new DiscoveryPage2()), true, true);
                }

                await NavigationService.RemovePopupPageAsync(BusyPage, true);
                ((Sharelink.Plugin.Abstractions.ViewModelBase)Vm).IsBusy = false;

            }
        }

        /// <summary>
        /// Unlike the end-session handler, this one shows no confirmation and goes straight to the
        /// busy popup.
        /// </summary>
        protected async void OnDisconnectFromDeviceHandler(object sender, EventArgs e)
        {
            ((Sharelink.Plugin.Abstractions.ViewModelBase)Vm).IsBusy = true;
            BusyPage = new PopupBusyIndicatorPage(Vm as Sharelink.Plugin.Abstractions.ViewModelBase, new ProgressBusyMessage() { Text = "Disconnecting..." });
            await NavigationService.PushPopupAsync(BusyPage, true);

            // Runs the discovery list's sort command with a null parameter before the current data
            // parent is disposed, so discovery is re-sorted when the user returns to it.
            Locator.Current.Discovery.SortCommandWithDirection.Execute(null);
            Locator.Current.DisposeDataParent();

            // Uses the same destination choice as the end-session handler.
            if (Sharelink.Data.Abstractions.Settings.Current.WorkflowConnection)
            {
                await NavigationService.SetMainPage(Application.Current.MainPage.Navigation,
                        new AppNavigationPage(new ELSPinPage()), true, true);
            }
            else
            {
                await NavigationService.SetMainPage(Application.Current.MainPage.Navigation,
                       new AppNavigationPage(new DiscoveryPage2()), true, true);
            }

            await NavigationService.RemovePopupPageAsync(BusyPage, true);
            ((Sharelink.Plugin.Abstractions.ViewModelBase)Vm).IsBusy = false;
        }

        /// <summary>
        /// Checks once whether grid row 0 is too short for its stacked contents, and if so lets
        /// that row size to its content.
        /// </summary>
        protected void OnMainContentsSizeChanged(object sender, EventArgs e)
        {
            // Unsubscribes at once, so later resizes keep whatever row height this first pass
            // chose.
            var mc = sender as Grid; mc.SizeChanged -= OnMainContentsSizeChanged;
            var height = 0.0;
            // Adds up the laid-out heights of the four stacked children.
            foreach (var c in IpAndHostLayout.Children)
            {
                height += c.Height;
            }

            // Adds one gap between each pair of children. For example, heights 20, 48, 15 and 15
            // give 98, and with Spacing 3 the three gaps add 9, for a total of 107.
            height += ((IpAndHostLayout.Children.Count - 1) * IpAndHostLayout.Spacing);

            // If the stack got less than the total (for example, less than 107 in that case), the
            // first row switches from a one-third star share to Auto, so it grows to fit its
            // content.
            if (IpAndHostLayout.Height < height)
            {
                mc.RowDefinitions[0].Height = GridLength.Auto;
            }
        }
        #endregion
        /// <summary>
        /// A field initializer, so it is set before InitializeView or any getter runs. IPLabel and
        /// HostNameLabel both use it as their font size.
        /// </summary>
        double fs = SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Medium, NamedSize.Large);
    }
}
