/*
 * Builds the parts of a device discovery screen: list cells that show a discovered device as a
 * card, tab buttons, an all-devices list view, and a grid that swaps among three filter views.
 * Tapping a card runs OnCardClicked, which may first check over the network that the host answers,
 * with a busy popup shown, and then calls Connect. Connect uses the AttemptingToConnect flag on
 * the shared connect service to turn away overlapping attempts from any cell. On MacOS the card
 * reacts to press and long press and opens a context menu popup. On other platforms each binding
 * adds MORE and, when the device allows it, REMOVE context actions. The container picks the shown
 * filter view by the tab position that its top view reports.
 */
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Lanterex.Platform.Messaging;
using Rg.Plugins.Popup.Pages;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Extensions;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.Utility;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Plugin.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Base list cell that wraps one card. The cell's device comes from its BindingContext and is
    /// kept in _device for the click, press and menu handlers.
    /// </summary>
    public class CardViewCellBase : ViewCell
    {
        #region intialization

        /// <summary>
        /// Backing field for Card. It is filled on first access, so the card and its event
        /// subscriptions are created once for each cell.
        /// </summary>
        private DiscoveryCardContentView _card;
        public CardViewCellBase()
        {
            // All cards share the app's default cell height.
            Height = SharelinkApp.ViewCells.DefaultHeight;

            StackLayout container = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Spacing = 5,
                Padding = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                
                Children =
                {
                   Card
                }
            };

            // Reading Card while building the container is what creates the card and hooks up its
            // handlers.
            View = container;
        }

        /// <summary>
        /// The card is created lazily and wired once. Clicked is hooked on every platform, but the
        /// press and long-press handlers are hooked only on MacOS, so OnDown, OnUp and
        /// OnLongPressed never run elsewhere.
        /// </summary>
        private DiscoveryCardContentView Card
        { 
            get
            {
                if (_card == null)
                {
                    _card = new DiscoveryCardContentView();
                    _card.Clicked += OnCardClicked;
                    if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.MacOS)
                    {
                        _card.LongPressed += OnLongPressed;
                        _card.Down += OnDown;
                        _card.Up += OnUp;
                    }
                }
                return _card;
            }
        }

        /// <summary>
        /// This is an async void event handler, so failures are not seen by the caller. It reads
        /// the device captured in _device rather than the sender, and returns at once when no
        /// device is bound yet.
        /// </summary>
        private async void OnCardClicked(object sender, EventArgs e)
        {
            // Clicking a card starts a connection process.
            // For reachable devices, we first perform a network check
            // and display a message if the host is unavailable.

            IDiscoveredDeviceViewModel device = _device;
            if (device == null) 
                return;

            // A manual device that is already busy is skipped, so a second tap does not start
            // another attempt while the first runs.
            if (device.IsManualDevice && (device as DiscoveredDeviceViewModel).IsBusy) 
                return;

            // Devices flagged Reachable get a network check before connecting. Any other device
            // goes straight to Connect with the CONNECT_WITHOUT_UDP_DATA wizard type.
            if (device.Relationship.HasFlag(DiscoveryRelationshipFlags.Reachable))
            {
                // The reachability check waits at most six seconds before it reports failure.
                TimeSpan timeOut = TimeSpan.FromMilliseconds(6000);
                var ipAddress = device.Model.IPAddress;
                // The host is probed over https at the device's stored IP address. No port or path
                // is added.
                var uri = new System.Uri(string.Concat("https://", ipAddress));

                //Check whether the device is connectable
                SharelinkApp.BusyPage = new PopupBusyIndicatorPage(device as Sharelink.Plugin.Abstractions.ViewModelBase);
                // The busy page is kept in the app-wide BusyPage slot. PopAllPopupAsync below
                // removes every open popup, not only this one.
                await NavigationService.PushPopupAsync(SharelinkApp.BusyPage, true);
                var isConnectable = await CrossConnectivity.Current.IsRemoteReachable(uri, timeOut);
                await NavigationService.PopAllPopupAsync();
               

                // On success Connect shows its own busy popup. On failure the user gets a message
                // box and no connect is tried.
                if (isConnectable)
                {
                    Connect(device, ConnectWizardViewType.NONE);                           
                }
                else
                {
                    CrossUtility.Current.ShowMessageBox("Connection Unsuccessful", Message.ConnectTimeoutMessage, "OK", "");
                }
            }
            else
            {
                Connect(device, ConnectWizardViewType.CONNECT_WITHOUT_UDP_DATA);
            }
        }

        /// <summary>
        /// Async void as well, so OnCardClicked does not wait for it. Connect returns early while
        /// the options menu popup is open, or while another connect is in progress.
        /// </summary>
        private async void Connect(IDiscoveredDeviceViewModel device, ConnectWizardViewType type)
        {
            if (PopupMenuOptionsPage.IsOpen) return;

            // The check and the set below have no await between them, so a second tap on any cell
            // during an attempt returns here.
            if (Locator.Current.ConnectDeviceService.AttemptingToConnect)
            {
               return;
            }
            Locator.Current.ConnectDeviceService.AttemptingToConnect = true;
            SharelinkApp.BusyPage = new PopupBusyIndicatorPage(device as Sharelink.Plugin.Abstractions.ViewModelBase);
            await NavigationService.PushPopupAsync(SharelinkApp.BusyPage, true);

            // The busy popup stays up for the whole service call. The flag is only cleared after
            // the call completes and all popups are closed.
            await Locator.Current.ConnectDeviceService.Connect(type, device);
            await NavigationService.PopAllPopupAsync();
            Locator.Current.ConnectDeviceService.AttemptingToConnect = false;
        }

        /// <summary>
        /// Press feedback: a padding of 3 shrinks the card and its grid turns light gray. OnUp
        /// restores padding 0 and a white background.
        /// </summary>
        private void OnDown(object sender, EventArgs e)
        {
            if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.MacOS)
            {
                Card.Padding = 3;
                Card.CardGrid.BackgroundColor = Color.LightGray;
            }
        }

        private void OnUp(object sender, EventArgs e)
        {
            if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.MacOS)
            {
                Card.Padding = 0;
                Card.CardGrid.BackgroundColor = Color.White;
            }
        }

        /// <summary>
        /// On long press a context menu popup opens, but only when none is already open and a
        /// device is bound. After the push the field is cleared, and OnUp is called so the card
        /// drops its pressed look.
        /// </summary>
        private async void OnLongPressed(object sender, EventArgs e)
        {
            if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.MacOS)
            {
                if (!MoreContextMenuPopupPage.IsOpen && _device != null)
                {
                    _contextMenuPopupPage = new MoreContextMenuPopupPage(_device, _device.IsManualDevice);
                    await NavigationService.PushPopupAsync(_contextMenuPopupPage);
                }
                _contextMenuPopupPage = null;
                OnUp(sender, e);
            }
        }

        #endregion

        #region events for mobile

        /// <summary>
        /// The bound device. It is set in OnAppearing and OnBindingContextChanged, and again from
        /// the menu item's CommandParameter when MORE or REMOVE is clicked.
        /// </summary>
        IDiscoveredDeviceViewModel _device;
        /// <summary>
        /// Holds the long-press popup only while it is being pushed.
        /// </summary>
        MoreContextMenuPopupPage _contextMenuPopupPage;

        /// <summary>
        /// Registers the card's OnDeviceUpdated for DiscoveredDeviceMessage with this cell as the
        /// key. OnDisappearing unregisters by that same key, so updates reach the card only while
        /// the cell is on screen. Card is never null here, because its getter creates it.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            _device = BindingContext as IDiscoveredDeviceViewModel;
            if (Card != null)
            {
                CrossMessaging.Current.Register<DiscoveredDeviceMessage>(this, Card.OnDeviceUpdated);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            CrossMessaging.Current.Unregister<DiscoveredDeviceMessage>(this);
        }

        /// <summary>
        /// Rebuilds the context actions each time a reused cell gets a new item. MacOS returns
        /// early and relies on the long-press popup instead. Search cells get no context actions.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.MacOS)
            {
                return;
            }

            if (BindingContext != null)
            {
                _device = BindingContext as IDiscoveredDeviceViewModel;

                if (this is DiscoverySearchCardViewCell)
                { return; }
                else
                {
                    bool hascontextactions = false;
                    // CommandParameter is bound to "." so the click handler takes the device from
                    // the menu item's own context instead of trusting the cell field.
                    var contextActionMore = new MenuItem { Text = "MORE", IsDestructive = false };
                    contextActionMore.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                    contextActionMore.Clicked += async (sender, e) =>
                    {
                        try
                        {
                            var item = (MenuItem)sender;
                            var device = _device = item.CommandParameter as IDiscoveredDeviceViewModel;

                            // The popup page is sent through the messenger instead of being pushed
                            // here. False is passed for the second constructor argument, whereas
                            // the long-press path passes IsManualDevice.
                            CrossMessaging.Current.Send(new MoreContextMenuPopupPage(device, false));

                            await System.Threading.Tasks.Task.Delay(1);
                        }
                        catch (Exception)
                        {

                        }
                    };

                    // A new MORE item is built on every binding, but it is added only when no item
                    // with that text already exists. The comparison ignores case, so a reused cell
                    // keeps a single MORE entry.
                    hascontextactions = (ContextActions.Any(m => String.Compare(m.Text, "MORE", true) == 0));

                    try
                    {
                        if (!hascontextactions)
                            ContextActions.Add(contextActionMore);
                    }
                    catch (Exception ex)
                    {
                        CrossUtility.Current.DebugLogger.Error(ex);
                    }

                    // A REMOVE item left from an earlier binding of this reused cell is taken away;
                    // it is added again below only when this device may be removed.
                    var staleRemove = ContextActions.FirstOrDefault(m => String.Compare(m.Text, "REMOVE", true) == 0);
                    if (staleRemove != null)
                        ContextActions.Remove(staleRemove);

                    //remove is dependent on there being a parent device
                    if (!_device.Relationship.HasFlag(DiscoveryRelationshipFlags.Manual))
                        return;


                    //Prevent minimal controler from being removed
                    if (_device.Relationship.HasFlag(DiscoveryRelationshipFlags.MinimalController) && _device.Parent.CurrentPosition == 1)
                        return;



                    // Marked destructive so the platform can style it as a delete action.
                    var contextActionRemove = new MenuItem { Text = "REMOVE", IsDestructive = true };
                    contextActionRemove.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                    contextActionRemove.Clicked += async (sender, e) =>
                    {
                        var item = (MenuItem)sender;
                        var device = _device = item.CommandParameter as IDiscoveredDeviceViewModel;

                        // The removal itself is left to the device view model's Delete.
                        _device.Delete();

                        await System.Threading.Tasks.Task.Delay(1);
                    };

                    // As with MORE, the check by text prevents duplicate REMOVE items on reused
                    // cells.
                    hascontextactions = (ContextActions.Any(m => String.Compare(m.Text, "REMOVE", true) == 0));

                    try
                    {
                        if (!hascontextactions)
                            ContextActions.Add(contextActionRemove);
                    }
                    catch (Exception ex)
                    {
                        CrossUtility.Current.DebugLogger.Error(ex);
                    }
                }
            }
        }    

        #endregion
    }

    /// <summary>
    /// The cell used for normal discovery lists. It adds nothing to the base.
    /// </summary>
    public class DiscoveryCardViewCell : CardViewCellBase
    {
        public DiscoveryCardViewCell() : base() { }
    }

    /// <summary>
    /// Its type alone makes OnBindingContextChanged skip the MORE and REMOVE actions.
    /// </summary>
    class DiscoverySearchCardViewCell : CardViewCellBase
    {
        public DiscoverySearchCardViewCell() : base() { }
    }

    /// <summary>
    /// The "all devices" tab view. It shows grouped devices, each under a header cell, and a
    /// message when nothing was found.
    /// </summary>
    class DiscoveryFilterAll : DiscoveryFilterViewBase
    {
        public DiscoveryFilterAll() : base() { }

        override protected AbsoluteLayout CreateView()
        {
            return MainLayout;
        }

        override protected void InitializeListView()
        {
            // Each group's Key is used as its display text, and headers use
            // DiscoveryGroupHeaderCell.
            DiscoveryListView.IsGroupingEnabled = true;
            DiscoveryListView.GroupDisplayBinding = new Binding("Key");
            DiscoveryListView.GroupHeaderTemplate = new DataTemplate(typeof(DiscoveryGroupHeaderCell));
            // Items come from DevicesGrouped on the view model. The empty-state layout and its
            // text come from NoDevicesFoundAll and NoDevicesFoundMessageForAll.
            DiscoveryListView.SetBinding(ListView.ItemsSourceProperty, "DevicesGrouped");
           
            NoDevicesLayout.SetBinding(StackLayout.IsVisibleProperty, "NoDevicesFoundAll");
            NoDevicesLabel.SetBinding(Label.TextProperty, "NoDevicesFoundMessageForAll");

            // The base setup runs after these bindings are in place.
            base.InitializeListView();
        }
    }

    /// <summary>
    /// A distinct button type for filter tabs, with no behaviour of its own.
    /// </summary>
    public class DiscoveryFilterButton : MediaOptionTabButton { }

    /// <summary>
    /// One filter tab: an icon above a label, a transparent button stacked over both in the same
    /// grid cell, and an underline row below. A click marks the tab selected and raises
    /// ItemSelected carrying its Index.
    /// </summary>
    class DiscoveryFilterButtonContentView : ContentView
    {
        IDiscoveryFilterTab Vm;

        /// <summary>
        /// Two-way bindable Index, bound in the constructor to the tab view model's Index. It is
        /// the value sent in ItemSelected.
        /// </summary>
        public static readonly BindableProperty IndexProperty =
            BindableProperty.Create(
                "Index",                        // Name of property to register
                typeof(int),                  // Type of property being registered
                typeof(DiscoveryFilterButtonContentView),          // Type of the owner of the property
                default(int),
                BindingMode.TwoWay,
                null,
                null,
                null,
                null,
                null
                );

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        public DiscoveryFilterButtonContentView(IDiscoveryFilterTab viewModel)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            Vm = viewModel;

            // The binding is set before BindingContext is assigned. It takes its value once the
            // context below is set.
            this.SetBinding(DiscoveryFilterButtonContentView.IndexProperty, "Index");

            BindingContext = Vm;

            // Reading GridLayout builds the whole tab tree, including icon, label, button and
            // underline.
            Content = GridLayout;
        }

        /// <summary>
        /// Selected shows the icon and label at full opacity with the underline; unselected uses
        /// half opacity and no underline. A click only selects this tab, so clearing the others is
        /// left to whoever handles ItemSelected.
        /// </summary>
        internal void SetSelected(bool selected)
        {
            if (selected)
            {
                Icon.Opacity = 1D;
                ButtonLabel.Opacity = 1D;
                Underline.IsVisible = true;
            }
            else
            {
                Icon.Opacity = 0.5D;
                ButtonLabel.Opacity = 0.5D;
                Underline.IsVisible = false;
            }
        }

        /// <summary>
        /// The event is held in a private field behind explicit add and remove accessors, and
        /// OnItemSelected raises it.
        /// </summary>
        event EventHandler<SelectedItemChangedEventArgs> _itemSelectedEvent;

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected
        {
            add { _itemSelectedEvent += value; }
            remove { _itemSelectedEvent -= value; }
        }

        protected void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            _itemSelectedEvent?.Invoke(sender, e);
        }

        #region Layout

        Image icon;
        internal Image Icon
        {
            get
            {
                // The icon starts at half opacity to match the unselected state, and its source is
                // bound to the tab's Icon.
                if (icon == null)
                {
                    icon = new Image
                    {
                        Opacity = 0.5,
                        Margin = 0,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.End,

                        Aspect = Aspect.AspectFit

                    };
                    icon.SetBinding(Image.SourceProperty, "Icon");
                }

                return icon;
            }
        }

        StackLayout buttonContents;
        internal virtual StackLayout ButtonContents
        {
            get
            {
                if (buttonContents == null)
                {
                    buttonContents = new StackLayout
                    {
                        BackgroundColor = Color.Transparent,
                        Orientation = StackOrientation.Vertical,

                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,

                        Children = { Icon, ButtonLabel }

                    };

                }
                return buttonContents;
            }
        }

        SharelinkLabel buttonLabel;
        internal SharelinkLabel ButtonLabel
        {
            get
            {
                if (buttonLabel == null)
                {
                    // The app's size helper picks one of four font sizes: Small for the first two
                    // entries and Micro for the last two.
                    buttonLabel = SharelinkApp.Labels.GetLabel("Title", Color.White, FontAttributes.None, SharelinkApp.Size.GetSize(new List<Double>() { Xamarin.Forms.Device.GetNamedSize(NamedSize.Small, typeof(Label)), Xamarin.Forms.Device.GetNamedSize(NamedSize.Small, typeof(Label)), Xamarin.Forms.Device.GetNamedSize(NamedSize.Micro, typeof(Label)), Xamarin.Forms.Device.GetNamedSize(NamedSize.Micro, typeof(Label)) }));

                    buttonLabel.Opacity = 0.5D;
                    buttonLabel.HorizontalOptions = LayoutOptions.Center;
                    buttonLabel.VerticalOptions = LayoutOptions.End;

                    // The check reads Vm.Index directly instead of the bound property, because it
                    // runs once when the label is first built.
                    if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone && Vm.Index == 2)
                    {
                        //Hardcoded center alignment on phones for the manual list tab
                        buttonLabel.HorizontalTextAlignment = TextAlignment.Center;
                    }

                    buttonLabel.SetBinding(Label.TextProperty, "Title");

                }
                return buttonLabel;
            }
        }

        Button button;
        internal Button ActionButton
        {
            get
            {
                if (button == null)
                {
                    button = new DiscoveryFilterButton
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,                    
                    };

                    // The click selects this tab and reports its current Index to subscribers.
                    button.Clicked += (s, e) =>
                    {
                        SetSelected(true);
                        OnItemSelected(this, new SelectedItemChangedEventArgs(Index));
                    };
                }

                return button;
            }
        }

        Grid gridLayout;
        internal Grid GridLayout
        {
            get
            {
                if (gridLayout == null)
                {
                    // Every size gets the same top padding of 20, so the spacing does not change
                    // with size.
                    gridLayout = new Grid
                    {
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness>
                    {
                        new Thickness (0, 20, 0, 0),
                        new Thickness (0, 20, 0, 0),
                        new Thickness (0, 20, 0, 0),
                        new Thickness (0, 20, 0, 0)

                    }),

                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        BackgroundColor = Color.Transparent,

                        ColumnDefinitions =
                    {
                        new ColumnDefinition
                        {
                            Width = GridLength.Star
                        }
                    },
                        RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition
                        {
                            // The first row takes all free height for the contents. The second row
                            // is a fixed 2.5 units tall for the underline.
                            Height = GridLength.Star
                        },
                        new RowDefinition
                        {
                            Height = new GridLength(2.5, GridUnitType.Absolute)
                        },
                    },
                    };


                    // The button is added after the contents in the same cell, so it lies on top
                    // and receives taps over the icon and label.
                    gridLayout.Children.Add(ButtonContents, 0, 0);
                    gridLayout.Children.Add(ActionButton, 0, 0);
                    gridLayout.Children.Add(Underline, 0, 1);

                }

                return gridLayout;
            }
        }

        BoxView underline;
        internal BoxView Underline
        {
            get
            {
                if (underline == null)
                {
                    // Underline side margins shrink across the four sizes from 35 to 25 to 10 to
                    // 10, making the line wider at smaller sizes. It starts hidden until
                    // SetSelected shows it.
                    underline = new BoxView
                    {
                        Margin = SharelinkApp.Size.GetSize(new List<Thickness>
                        { 
                            new Thickness(35,0,35,0),
                            new Thickness(25,0,25,0),
                            new Thickness(10,0,10,0),
                            new Thickness(10,0,10,0)}),

                        IsVisible = false,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Xamarin.Forms.Color.FromHex("#EBF1FA")
                    };
                }

                return underline;
            }
        }

        #endregion
    }


    /// <summary>
    /// The discovery screen's grid, with rows for the tab bar, the add, sort and search bar, and
    /// the current filter view. Tab changes swap which of the three filter views fills the last
    /// row.
    /// </summary>
    class DiscoveryFilterContainer : Grid
    {
        /// <summary>
        /// Static converters shared by every instance.
        /// </summary>
        static public Converters.IsBusyAlphaConverter IsBusyAlphaConverter = new Converters.IsBusyAlphaConverter();
        static public Converters.NotReachableOpacityConverter NotReachableConverter = new Converters.NotReachableOpacityConverter();

        ContentView _mainContent;
        /// <summary>
        /// Read from the locator on each access, so it always reflects the current discovery view
        /// model.
        /// </summary>
        IDiscoveryViewModel Vm => Locator.Current.Discovery;

        /// <summary>
        /// The list position is the tab position. OnFilterSelectionChanged indexes it directly, and
        /// the last entry is the only one that shows the add button.
        /// </summary>
        List<DiscoveryFilterViewBase> Views = new List<DiscoveryFilterViewBase>();

        public DiscoveryFilterContainer() : base()
        {
            BindingContext = Vm;
            Initialize();
        }

        /// <summary>
        /// Returns the first DiscoveryFilterAll in Views, or null if there is none. Initialize
        /// always adds one at position 0.
        /// </summary>
        public DiscoveryFilterAll DiscoveryFilterAllView
        {
            get
            {
                foreach (var view in Views)
                {
                    if (view is DiscoveryFilterAll)
                    {
                        return view as DiscoveryFilterAll;
                    }
                }
                return null;
            }
        }

        void Initialize()
        {
            this.Padding = 0;
            this.ColumnSpacing = 0;
            this.RowSpacing = 0;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.VerticalOptions = LayoutOptions.FillAndExpand;
            this.BackgroundColor = Color.Transparent;

            // The first two rows size to their content, and the third row takes the remaining
            // height.
            this.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition
                {
                    Height = GridLength.Auto
                },

                new RowDefinition
                {
                    Height = GridLength.Auto
                },

                new RowDefinition
                {
                    Height = GridLength.Star
                },
            };

            // The order here fixes positions 0, 1 and 2: all, favorites and manual.
            Views.Add(new DiscoveryFilterAll());
            Views.Add(new DiscoveryFilterFavorites());
            Views.Add(new DiscoveryFilterManual());

            TopView = new DiscoveryFilterTopView();

            // The handler is subscribed before ShowContent(0). Container.Content is still set
            // directly below, so the first view shows either way.
            TopView.PositionSelected += OnFilterSelectionChanged;

            AddSortSearchLayout = new DiscoveryAddSortSearchLayout(this);

            Children.Add(TopView, 0, 0);
            Children.Add(AddSortSearchLayout, 0, 1);
            Children.Add(Container, 0, 2);

            TopView.ShowContent(0);
            Container.Content = Views[0];
        }

        DiscoveryAddSortSearchLayout AddSortSearchLayout { get; set; }

        internal ContentView Container
        {
            get
            {
                if (_mainContent == null)
                {
                    _mainContent = new ContentView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    };
                }

                return _mainContent;
            }
        }

        DiscoveryFilterTopView TopView { get; set; }

        /// <summary>
        /// The selected position is used as an index into Views, so a position outside 0 to 2
        /// throws. For example, position 2 shows the add button, displays the manual view and
        /// stores 2 in the view model's CurrentPosition.
        /// </summary>
        void OnFilterSelectionChanged(object sender, SelectedPositionChangedEventArgs e)
        {
            int index = (int)e.SelectedPosition;
            AddSortSearchLayout.SetAddButtonVisibility(index == Views.Count - 1);
            Container.Content = Views[index];

            if (Vm != null)
            {
                Vm.CurrentPosition = index;
            }
        }
    }
}
