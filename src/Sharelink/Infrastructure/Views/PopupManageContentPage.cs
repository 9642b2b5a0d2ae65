/*
 * Builds a popup page that manages content for the view model it is given. Its bottom area stacks
 * four lazily created views in a fixed order: a fullscreen list, a footer notice, a separator and
 * the main grouped content list. The first three are bound to IsFullScreenMode, so they show and
 * hide together, while the content list follows IsVisibleList. While the page is on screen it
 * listens to the view model and rebinds the content list whenever AllContentsCount changes.
 */
using System.Collections.Generic;
using System.ComponentModel;

using Xamarin.Forms;

using Sharelink.Plugin;
using Sharelink.Plugin.Abstractions;

using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Infrastructure.ViewModels;

using Lanterex.Platform;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;


namespace Sharelink.Infrastructure.Views 
{
	public class PopupManageContentPage : ModeratorContentPageBase<ManageContentGroupedListViewModel>
    {
        /// <summary>
        /// Each backing field stays null until its property getter first runs, and is then reused
        /// for the life of the page.
        /// </summary>
        private StackLayout _bottomView = null;
        private ListView _hdmiFullscreenListView = null;
        private Grid _hdmiFullscreenFooterContainer = null;
        private SharelinkLabel _hdmiFullscreenFooterLabel = null;
        private BoxView _separator = null;
        private ListView _manageContentListView = null;
        public PopupManageContentPage(ManageContentGroupedListViewModel viewModel, bool isFromDiscoveryPage = false) : base (viewModel, isFromDiscoveryPage) 
        {
            // Only the fullscreen list sets its own BindingContext, so the other bound views take
            // this one once they are placed in the layout and resolve paths such as
            // ContentsGrouped against Vm.
            this.BindingContext = Vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribing here and removing the handler in OnDisappearing keeps one handler
            // attached only while the page is visible; without the removal, each reappearance
            // would add another copy and the rebind would run several times per change.
            Vm.PropertyChanged += OnListViewCollectionChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Vm.PropertyChanged -= OnListViewCollectionChanged;
        }

        private void OnListViewCollectionChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Only AllContentsCount triggers the reset, and every other property change on the
            // view model is ignored.
            if (eventArgs.PropertyName == nameof(Vm.AllContentsCount))
            {
                // Removing the binding, clearing ItemsSource and binding again makes the list drop
                // its current rows and read ContentsGrouped afresh. This happens even when the
                // collection instance behind that property is the same one.
                ManageContentListView.RemoveBinding(ListView.ItemsSourceProperty);
                ManageContentListView.ItemsSource = null;
                ManageContentListView.SetBinding(ListView.ItemsSourceProperty, nameof(Vm.ContentsGrouped));
            }
        }

        protected override View BottomView
        {
            get
            {
                // The layout is created on first access and the same instance is returned
                // afterwards. Its child order fixes the vertical order on screen.
                if (_bottomView == null)
                {
                    var inner = new StackLayout
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical,
                        BackgroundColor = Color.White,
                        Spacing = 0,
                        Children = {HdmiFullscreenListView, HdmiFullscreenFooterContainer, Separator, ManageContentListView},
                        Padding = SharelinkApp.Size.GetSize<Thickness>(new List<Thickness> {
                        new Thickness(0, 5, 0, 5),
                        new Thickness(0, 5, 0, 5),
                        new Thickness(0, 2, 0, 5),
                        new Thickness(0, 2, 0, 5)})
                    };
                    _bottomView = inner;
                }
                return _bottomView;
            }
        }

        internal ListView HdmiFullscreenListView
        {
            get
            {
                if (_hdmiFullscreenListView == null)
                {
                    // The fixed height is 1.85 rows, so a DefaultHeight of 40 gives a request of
                    // 74.
                    _hdmiFullscreenListView = new ListView
                    {
                        BindingContext = Vm,
                        RowHeight = SharelinkApp.ViewCells.DefaultHeight,
                        HeightRequest = SharelinkApp.ViewCells.DefaultHeight * 1.85,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Start,
                        IsGroupingEnabled = true,
                        HasUnevenRows = true,
                        SeparatorVisibility = SeparatorVisibility.None,
                        GroupHeaderTemplate = new DataTemplate(typeof(Controls.HdmiFullscreenGroupHeaderCell)),
                        ItemTemplate = new DataTemplate(typeof(HdmiFullscreenItemTemplate))
                    };

                    _hdmiFullscreenListView.SetBinding(ListView.ItemsSourceProperty, nameof(Vm.HdmiGroup));
                    // This list is shown only in fullscreen mode, like the footer and the
                    // separator.
                    _hdmiFullscreenListView.SetBinding(ListView.IsVisibleProperty, nameof(Vm.IsFullScreenMode));
                    // Clearing SelectedItem after a tap keeps the row from staying highlighted.
                    // Taps with no item are ignored.
                    _hdmiFullscreenListView.ItemTapped += (sender, e) => {
                        if (e.Item == null)
                            return;
                        ((ListView)sender).SelectedItem = null; //de-select the row
                    };
                }
                return _hdmiFullscreenListView;
            }
        }

        internal ListView ManageContentListView
        {
            get
            {
                if (_manageContentListView == null)
                {
                    // No BindingContext is set here, so the bindings below depend on the one
                    // inherited from the page.
                    _manageContentListView = new ListView
                    {
                        RowHeight = SharelinkApp.ViewCells.DefaultHeight,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        IsGroupingEnabled = true,
                        HasUnevenRows = true,
                        SeparatorVisibility = SeparatorVisibility.None,
                        GroupHeaderTemplate = new DataTemplate(typeof(Controls.ManageContentGroupHeaderCell)),
                        ItemTemplate = new ManageContentItemTemplateSelector
                        {
                            NormalTemplate = new DataTemplate(typeof(ManageContentItemTemplate)),
                            EndTemplate = new DataTemplate(typeof(ManageContentEndItemTemplate))
                        }
                    };

                    _manageContentListView.SetBinding(ListView.ItemsSourceProperty, nameof(Vm.ContentsGrouped));
                    // Visibility follows IsVisibleList rather than IsFullScreenMode, so this list
                    // can be shown or hidden independently of the fullscreen views.
                    _manageContentListView.SetBinding(ListView.IsVisibleProperty, nameof(Vm.IsVisibleList));
                    _manageContentListView.ItemTapped += (sender, e) => {
                        if (e.Item == null)
                            return;
                        ((ListView)sender).SelectedItem = null; //de-select the row
                    };
                }
                return _manageContentListView;
            }
        }

        public BoxView Separator
        {
            get
            {
                if (_separator == null)
                {
                    // The separator is transparent, so it acts as a half-unit spacer whose top
                    // margin is 10 or 5, chosen by SharelinkApp.Size.
                    _separator = new BoxView
                    {
                        Margin = SharelinkApp.Size.GetSize<Thickness>(new List<Thickness> {
                        new Thickness(0, 10, 0, 0),
                        new Thickness(0, 10, 0, 0),
                        new Thickness(0, 5, 0, 0),
                        new Thickness(0, 5, 0, 0)}),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = 0.5,
                        Color = Color.Transparent
                    };

                    // It is visible only in fullscreen mode, which places the gap between the
                    // footer notice and the content list.
                    _separator.SetBinding(View.IsVisibleProperty, nameof(Vm.IsFullScreenMode));
                }
                return _separator;
            }
        }

        internal Grid HdmiFullscreenFooterContainer
        {
            get
            {
                if (_hdmiFullscreenFooterContainer == null)
                {
                    // The container height is 0.6 of a row, so a DefaultHeight of 40 gives 24.
                    _hdmiFullscreenFooterContainer = new Grid {
                        VerticalOptions = LayoutOptions.Start,
                        HeightRequest = SharelinkApp.ViewCells.DefaultHeight * 0.6,
                        BackgroundColor = Color.FromHex("#EBEDEE"),
                        Padding = new Thickness(5, 0, 5, 5),
                        Margin = new Thickness(8, 0, 8, 8)
                    };
                }

                _hdmiFullscreenFooterContainer.Children.Add(HdmiFullscreenFooterLabel);

                // Binding to IsFullScreenMode makes the notice appear together with the fullscreen
                // list.
                _hdmiFullscreenFooterContainer.SetBinding(View.IsVisibleProperty, nameof(Vm.IsFullScreenMode));
                return _hdmiFullscreenFooterContainer;
            }
        }

        public SharelinkLabel HdmiFullscreenFooterLabel
        {
            get
            {
                if (_hdmiFullscreenFooterLabel == null)
                {
                    // The label fills the grey container with a lighter background and wraps its
                    // fixed notice text by word.
                    _hdmiFullscreenFooterLabel = new SharelinkLabel()
                    {
                        Text = "Must Stop fullscreen mode to manage other content",
                        LineBreakMode = LineBreakMode.WordWrap,
                        TextColor = Color.Black,
                        BackgroundColor = Color.FromHex("#FAFAFA"),
                        FontSize = SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Small, NamedSize.Medium),
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                }

                return _hdmiFullscreenFooterLabel;
            }
        }
    }
}
