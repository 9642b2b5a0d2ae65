/*
 * Lays out the media option page in three rows: the header grid on top, a content area in the
 * middle, and the tab bar at the bottom. The four tab views are built once and kept in Views,
 * whose positions match the tab indices. A tab click therefore swaps the content area to the view
 * at the clicked tab's Index and restyles the tabs. A DeepLinkMessage, when all four tabs exist
 * and the view model reports a connection, selects the manage tab and pushes the pending
 * participants page unless that page is already on top.
 */
using System.Collections.Generic;
using Lanterex.Platform.Messaging;
using Sharelink.Infrastructure.Messages;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Infrastructure.Views.Converters;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Provides the view for the tabs.
    /// </summary>
    public class MediaOptionViewGrid : Grid
    {
        /// <summary>
        /// Bottom tab bar; its tabs and underlines lists are indexed in step with Views.
        /// </summary>
        MediaOptionBottomViewGrid tabsLayout;

        readonly MediaOptionPageViewModel Vm;

        ContentView _mainContent;

        /// <summary>
        /// Tab content views in tab order: share, presentation, manage, device info. They are
        /// created once and reused across tab switches.
        /// </summary>
        private readonly List<TabOptionViewBase> Views = new List<TabOptionViewBase>(3);

        /// <summary>
        /// Initializes a new instance of the <see cref="Sharelink.Infrastructure.Views.MediaOptionViewGrid"/> class.
        /// </summary>
        public MediaOptionViewGrid(MediaOptionPageViewModel viewModel)
        {
            this.Vm = viewModel;
            // Children that bind without their own context resolve against the view model.
            BindingContext = Vm;
            ColumnSpacing = 0;
            RowSpacing = 0;
            Padding = 0;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Color.Transparent;
            // The Auto rows size to the header and the tab bar, and the star row gives all
            // remaining height to the content area.
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Auto},
                new RowDefinition { Height = GridLength.Star},
                new RowDefinition { Height = GridLength.Auto},
            };
            
            // List of views.

            Views.Add(new TabShareView());
            Views.Add(new TabPresentationView());
            Views.Add(new TabManageView(Vm));
            Views.Add(new TabDeviceInfoView());
            // Must run before the children are added, because it assigns tabsLayout, which is
            // placed in row 2 below.
            CreateTabControl();

            var t = new MediaOptionTopViewGrid(viewModel);
            Children.Add(t, 0, 0);
            Children.Add(Container, 0, 1);
            Children.Add(tabsLayout, 0, 2);
            // Clears any earlier registrations held for this grid, so after the next line it holds
            // just the deep-link subscription.
            CrossMessaging.Current.Unregister(this);
            CrossMessaging.Current.Register<DeepLinkMessage>(this, OnDeepLinkFromNotification);
        }

        /// <summary>
        /// On deep linking from os -> show the manage tab and open the pending participants page
        /// </summary>
        /// <param name="link"></param>
        async void OnDeepLinkFromNotification(DeepLinkMessage link)
        {
            // Requires all four tabs and a connection; otherwise the message is ignored. Index 2
            // is the manage view in both Views and the tab bar.
            if (tabsLayout.tabs.Count == 4 && Vm.IsConnected)
            {
                Container.Content = Views[2];
                UpdateTabs(2);
                try
                {
                    // The top of the main page's navigation stack is its last entry. If that is
                    // already the pending participants page, the tab switch stands but no second
                    // copy is pushed.
                    if (Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count -
                        1].GetType() ==
                        typeof(PopupPendingParticipantsPage))
                    {
                        return; 
                    }
                }
                catch (System.Exception){}
                // Also reached when the stack lookup throws, because that exception is swallowed;
                // the page is pushed with a fresh view model.
                await Sharelink.Infrastructure.Toolkit.Services.NavigationService.PushAsync(
                    Application.Current.MainPage.Navigation, new PopupPendingParticipantsPage(new PendingParticipantListViewModel(), false), true);
            }
        } 

        void CreateTabControl()
        {
            tabsLayout = new MediaOptionBottomViewGrid(Vm.TabCollection, Vm)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = MediaOptionBottomViewGrid.GetButtonRowHeightRequest()
            };

            // Every tab routes to one handler, which tells the tabs apart by their Index.
            foreach (var tab in tabsLayout.tabs)
            {
                tab.Clicked += OnTabButtonClicked;
            }
        }

        int GetBottomViewGridHeight()
        {
            var height = 100;
            var smallerScreenDimensionInDip = Sharelink.Plugin.CrossDisplay.Current.SmallerScreenDimensionInDip;

            if (smallerScreenDimensionInDip > 768 &&
                smallerScreenDimensionInDip <= 900)
            {
                height = 90;
            }
            else if (smallerScreenDimensionInDip > 600 &&
                     smallerScreenDimensionInDip <= 768)
            {
                height = 87;
            }
            else if (smallerScreenDimensionInDip > 360 &&
                     smallerScreenDimensionInDip <= 600)
            {
                height = 87;
            }
            else if (smallerScreenDimensionInDip > 320 &&
                     smallerScreenDimensionInDip <= 360)
            {
                height = 82;
            }
            else if (smallerScreenDimensionInDip <= 320)
            {
                height = 82;
            }

            return height;
        }



        internal ContentView Container
        {
            get
            {
                if (_mainContent == null)
                {
                    _mainContent = new ContentView
                    {
                        BackgroundColor = SharelinkApp.GetColor("PrimaryDark"),

                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    };
                }

                return _mainContent;
            }
        }

        /// <summary>
        /// Highlights the tab at position with full opacity, a light text color and its underline,
        /// and dims every other tab to half opacity with white text. A position outside the tab
        /// range dims all of them. Assumes underlines has at least as many entries as tabs.
        /// </summary>
        void UpdateTabs(int position)
        {
            for (var counter = 0; counter < tabsLayout.tabs.Count; counter++)
            {
                if (position == counter)
                {
                    tabsLayout.tabs[counter].Opacity = 1;
                    tabsLayout.tabs[counter].ImageButton.ButtonLabel.TextColor = Color.FromHex("#EBF1FA");
                    tabsLayout.underlines[counter].IsVisible = true;
                }
                else
                {
                    tabsLayout.tabs[counter].Opacity = 0.5;
                    tabsLayout.tabs[counter].ImageButton.ButtonLabel.TextColor = Color.White;
                    tabsLayout.underlines[counter].IsVisible = false;
                }
            }
        }

        void OnTabButtonClicked(object sender, System.EventArgs e)
        {
            // Index goes straight into Views, so tab indices must stay within 0 to 3 and follow
            // the same order as Views.
            var position = (sender as BadgeImageButtonRelativeLayout).Index;
            Container.Content = Views[position];
            UpdateTabs(position);
        }

        /// <summary>
        /// Shows the share view whenever the grid gets a parent; the tab highlight is not changed
        /// here.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            Container.Content = Views[0];
        }
    }
}
