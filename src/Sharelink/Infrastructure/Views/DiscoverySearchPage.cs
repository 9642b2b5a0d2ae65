/*
 * Shows a popup in which the user filters a list of discovered devices by typed text and picks
 * one. The constructor stores the selection callback, creates a DiscoverySearchViewModel as the
 * binding context and assigns MainContents, whose getter builds the controls lazily through cached
 * property getters. The search entry is two-way bound to the view model's filter text, and the
 * list and the "no results" layout are bound to its items, busy state and no-results state.
 * Picking a row clears the list's selection and passes the device to the callback in fresh event
 * args. Tapping the transparent top strip or the cancel button closes the popup.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Lanterex;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Infrastructure.ViewModels;
using System.Threading.Tasks;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Data.Abstractions.ViewModels;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;

namespace Sharelink.Infrastructure.Views
{
    public class DiscoverySearchPage : PopupPage
    {
        private Grid _entryGrid;
        private HyperlinkButton _cancelButton;
        private ListView _discoList;
        private Image _cancelSearchTextImage;
        private BorderlessEntry _entry;
        /// <summary>
        /// The page's own view model, also set as BindingContext, so every binding path below names
        /// one of its properties through nameof.
        /// </summary>
        private DiscoverySearchViewModel Vm;
        private Grid _mainContents;
        private Label _noDevicesLabel;
        private StackLayout _noDevicesLayout;

        public DiscoverySearchPage(Action<object, SelectedItemChangedEventArgs> callback)
        {
            // A null callback is rejected here, so OnItemSelected can invoke ItemSelected without
            // a null check.
            ItemSelected = callback ?? throw new InvalidOperationException("action was null");
            // Fully transparent, so only the entry bar and the list area are drawn over the page
            // beneath.
            BackgroundColor = Color.FromRgba(0, 0, 0, 0);
            Animation = new MoveAnimation(MoveAnimationOptions.Right, MoveAnimationOptions.Right);
            Padding = 0;
            Vm = new DiscoverySearchViewModel();
            BindingContext = Vm;
            CloseWhenBackgroundIsClicked = true;
            Content = MainContents;
        }

        protected Action<object, SelectedItemChangedEventArgs> ItemSelected { get; private set; }
        /// <summary>
        /// Returns the locator's Discovery object as IViewModelBase, or null when that object does
        /// not implement the interface, because of the as cast.
        /// </summary>
        protected IViewModelBase VMb => Locator.Current.Discovery as IViewModelBase;

        private Grid MainContents
        {
            get
            {
                if (_mainContents == null)
                {
                    // Three rows: a top strip whose height GetSize picks from the four-value list
                    // (65 to 95), a fixed 55-unit search bar, and a star row that takes the rest
                    // of the height.
                    _mainContents = new Grid
                    {
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        RowDefinitions = {
                            new RowDefinition{ Height= new GridLength(SharelinkApp.Size.GetSize<double>(new List<double> { 65, 85, 75, 95 }), GridUnitType.Absolute)},
                            new RowDefinition{ Height = new GridLength(55, GridUnitType.Absolute) },
                            new RowDefinition{ Height= new GridLength(1, GridUnitType.Star)},
                        }
                    };

                    TapGestureRecognizer backdropTap = new TapGestureRecognizer();
                    // The tapped BoxView's parent is _mainContents, and its parent is the page,
                    // because the constructor sets Content to MainContents, so Parent.Parent
                    // resolves to this popup.
                    backdropTap.Tapped += async (s, e) => await NavigationService.RemovePopupPageAsync((s as BoxView).Parent.Parent as PopupPage, true);

                    BoxView backdrop = GetBoxView(Color.Transparent);
                    backdrop.GestureRecognizers.Add(backdropTap);

                    _mainContents.Children.Add(backdrop, 0, 0);
                    _mainContents.Children.Add(EntryGrid, 0, 1);
                    // The list and the no-devices layout share row 2, and their bindings decide
                    // which one shows: the list while IsNotBusy holds, the layout while
                    // NoSearchResultsFound holds.
                    _mainContents.Children.Add(DiscoveryListView, 0, 2);
                    _mainContents.Children.Add(NoDevicesLayout, 0, 2);
                }

                return _mainContents;
            }
        }

        private ListView DiscoveryListView
        {
            get
            {
                if (_discoList == null)
                {
                    // The list starts at Opacity 0 and is faded in by OnAppearingAnimationEnd
                    // after the popup's entrance animation finishes.
                    _discoList = new ListView(ListViewCachingStrategy.RetainElement)
                    {
                        Opacity = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        SeparatorVisibility = SeparatorVisibility.None,
                        SeparatorColor = Color.Transparent,
                        HasUnevenRows = false,
                        RowHeight = SharelinkApp.ViewCells.DefaultHeight,
                        BackgroundColor = Color.FromHex("#F0F0F0"),
                        IsPullToRefreshEnabled = false,
                        ItemTemplate = new DataTemplate(typeof(DiscoverySearchCardViewCell))
                    };
                    _discoList.SetBinding(VisualElement.IsVisibleProperty, nameof(Vm.IsNotBusy));
                    _discoList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(Vm.Items));
                    // Selection is routed through OnItemSelected, which forwards it to the
                    // callback given to the constructor.
                    _discoList.ItemSelected += OnItemSelected;
                }

                return _discoList;
            }
        }

        private Image CancelSearchTextImage
        {
            get
            {
                if (_cancelSearchTextImage == null)
                {
                    // The empty binding leaves the static icon in place, because GetImage only
                    // binds Source when the binding string is non-empty.
                    _cancelSearchTextImage = GetImage("icn_search_cancel.png","");
                    // Opacity doubles as state: 0.5 means the entry is empty and 1 means it holds
                    // text, as set by the entry's TextChanged handler.
                    _cancelSearchTextImage.Opacity = 0.5;
                    _cancelSearchTextImage.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new RelayCommand(() =>
                        {
                            // A tap on the dimmed icon does nothing. A tap at opacity 1 clears the
                            // filter, and the two-way binding empties the entry, whose TextChanged
                            // then dims the icon back to 0.5.
                            if (CancelSearchTextImage.Opacity > 0.5)
                            {
                                Vm.SearchFilterText = string.Empty;
                            }
                        }, false)
                    });
                }

                return _cancelSearchTextImage;
            }
        }

        private Label NoDevicesLabel
        {
            get
            {
                if (_noDevicesLabel == null)
                {
                    _noDevicesLabel = new Label
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        TextColor = SharelinkApp.GetColor("LabelSectionText"),
                        FontSize = SharelinkApp.Font.GetNamedSize(typeof(Label), new List<NamedSize> { NamedSize.Large, NamedSize.Large, NamedSize.Medium, NamedSize.Medium })
                    };
                    // The message text comes from the view model, so the page holds no fixed
                    // wording for the empty result.
                    _noDevicesLabel.SetBinding(Label.TextProperty, nameof(Vm.NoSearchResults));
                }

                return _noDevicesLabel;
            }
        }

        private StackLayout NoDevicesLayout
        {
            get
            {
                if (_noDevicesLayout == null)
                {
                    _noDevicesLayout = new StackLayout
                    {
                        Opacity = 0,
                        IsVisible = false,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        BackgroundColor = Color.Transparent,
                        Padding = 16
                    };

                    _noDevicesLayout.Children.Add(NoDevicesLabel);
                    _noDevicesLayout.SetBinding(StackLayout.IsVisibleProperty, nameof(Vm.NoSearchResultsFound));
                }

                return _noDevicesLayout;
            }
        }

        private BorderlessEntry TextSearchEntry
        {
            get
            {
                if (_entry == null)
                {
                    _entry = new BorderlessEntry
                    {
                        TextColor = Color.White,
                        FontSize = SharelinkApp.Font.GetNamedSize(typeof(Entry), NamedSize.Small, NamedSize.Medium),
                        PlaceholderColor = Color.FromHex("#40FFFFFF"),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        Placeholder = "Search",
                        BackgroundColor = Color.Transparent
                    };
                    _entry.TextChanged += (s, e) =>
                    {
                        // On empty text the clear icon dims and focus returns to the entry, for
                        // example after the clear icon is tapped, so the user can type again at
                        // once.
                        if (string.IsNullOrEmpty(TextSearchEntry.Text))
                        {
                            CancelSearchTextImage.Opacity = 0.5;
                            if (!TextSearchEntry.IsFocused)
                                TextSearchEntry.Focus();
                        }
                        else
                            CancelSearchTextImage.Opacity = 1;
                    };
                    // TwoWay lets typing drive the view model's filter and lets the view model
                    // clear the entry by resetting SearchFilterText.
                    _entry.SetBinding(Entry.TextProperty, nameof(Vm.SearchFilterText), BindingMode.TwoWay);
                }
                return _entry;
            }
        }

        private BoxView GetBoxView(Color c)
        {
            return new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = c
            };
        }

        private Grid EntryGrid
        {
            get
            {
                if (_entryGrid == null)
                {
                    // Four columns: the search icon, the entry filling the remaining width, the
                    // clear icon and the cancel button sized to its text. Spacing and padding come
                    // from four-value lists picked by GetSize.
                    _entryGrid = new Grid
                    {
                        RowSpacing = 0,
                        ColumnSpacing = SharelinkApp.Size.GetSize<double>(new List<double> { 10, 10, 5, 5 }),
                        Padding = SharelinkApp.Size.GetSize<Thickness>(new List<Thickness> { new Thickness(10, 2, 10, 2), new Thickness(10, 2, 10, 2), new Thickness(6, 1, 2, 1), new Thickness(6, 1, 2, 1) }),
                        BackgroundColor = SharelinkApp.GetColor("Primary"),
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ColumnDefinitions = new ColumnDefinitionCollection()
                        {
                            GetCustomColumnDefinitionForIcon(GridUnitType.Absolute),
                            new ColumnDefinition
                            {
                                Width = GridLength.Star
                            },
                            GetCustomColumnDefinitionForIcon(GridUnitType.Absolute),
                            new ColumnDefinition
                            {
                                Width = GridLength.Auto
                            }
                        }
                    };
                    _entryGrid.Children.Add(GetImage("icn_toolbar_search.png",""), 0, 0);
                    _entryGrid.Children.Add(TextSearchEntry, 1, 0);
                    _entryGrid.Children.Add(CancelSearchTextImage, 2, 0);
                    _entryGrid.Children.Add(CancelButton, 3, 0);
                }

                return _entryGrid;
            }
        }

        private HyperlinkButton CancelButton
        {
            get
            {
                if (_cancelButton == null)
                {
                    _cancelButton = new HyperlinkButton
                    {
                        WidthRequest = -1,
                        BackgroundColor = Color.Transparent,
                        BorderWidth = 0,
                        BorderColor = Color.Transparent,
                        IsUpperCase = true,
                        Text = "CANCEL",
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.End,
                        FontSize = SharelinkApp.Font.GetNamedSize(typeof(Button), NamedSize.Small, NamedSize.Medium)
                    };
                    // Removes this popup directly, unlike the backdrop tap, which has to find the
                    // page through the parent chain.
                    _cancelButton.Clicked += async (s, e) => await NavigationService.RemovePopupPageAsync(this, true);
                }
                return _cancelButton;
            }
        }

        private ColumnDefinition GetCustomColumnDefinitionForIcon(GridUnitType ut)
        {
            // Both callers pass Absolute, so the icon columns get a fixed width of 32 or 40 as
            // chosen by GetSize.
            return new ColumnDefinition
            {
                Width = new GridLength(SharelinkApp.Size.GetSize<double>(32, 40), ut)
            };
        }

        private Image GetImage(string source, string binding = "")
        {
            // Icons are requested at 32 or 24 units square, and AspectFit keeps the image's
            // proportions inside that box.
            Image image = new Image
            {
                WidthRequest = SharelinkApp.Size.GetSize<double>(new List<double> { 32, 32, 24, 24 }),
                HeightRequest = SharelinkApp.Size.GetSize<double>(new List<double> { 32, 32, 24, 24 }),
                Source = source,
                Aspect = Aspect.AspectFit
            };

            // A non-empty binding path replaces the static source with a bound one. Every call in
            // this page passes an empty string.
            if (!string.IsNullOrEmpty(binding))
                image.SetBinding(Image.SourceProperty, binding);
            return image;
        }

        protected void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting lv.SelectedItem to null below raises ItemSelected again with a null item,
            // and this early return ends that second call.
            if (e.SelectedItem == null)
                return;

            // Items that are not IDiscoveredDeviceViewModel become null here and are skipped,
            // leaving the list's selection unchanged.
            IDiscoveredDeviceViewModel item = e.SelectedItem as IDiscoveredDeviceViewModel;

            if (sender is ListView lv && item != null)
            {
                SelectedItemChangedEventArgs slca = new SelectedItemChangedEventArgs(item);
                // Clearing the selection removes the highlight and lets the same row raise
                // ItemSelected again on the next tap. The callback still gets the item through
                // slca, which was built before the clear.
                lv.SelectedItem = null;
                // The sender passed to the callback is this page rather than the ListView.
                ItemSelected.Invoke(this, slca);
            }
        }

        protected override async void OnAppearingAnimationEnd()
        {
            // Both views fade from 0 to 1 over 250 ms at the same time. Only the one whose bound
            // IsVisible is true is actually seen.
            await Task.WhenAll(
                DiscoveryListView.FadeTo(1, 250),
                NoDevicesLayout.FadeTo(1, 250)
                );
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Focusing the entry as the page appears lets the user start typing the search without
            // tapping the field first.
            TextSearchEntry.Focus();
        }

    }
}
