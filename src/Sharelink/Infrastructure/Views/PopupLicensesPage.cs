/*
 * Shows the licenses list as the page's bottom view. A white, padded stack holds a list view whose
 * items are bound to AboutItems and drawn with NameSubTitleCell. Tapping an item clears the
 * selection and runs that item's command with its parameter. Both views are built on first access
 * and cached.
 */
using System.Collections.Generic;
using Sharelink.Data.Abstractions;
using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.Views.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    public class PopupLicensesPage : ContentPageBase<LicensesViewModel>
    {
        public PopupLicensesPage(LicensesViewModel viewModel, bool isFromDiscoveryPage = false) : base(viewModel, isFromDiscoveryPage) { }
        StackLayout _entireLayout;

        ListView _licensesListView;



        /// <summary>
        /// Image the base page uses for its close control.
        /// </summary>
        protected override string CloseImageSource => "icn_menu_caret_FFFFFF.png";

        StackLayout EntireLayout
        {
            get
            {
                if (_entireLayout == null)
                {
                    // Padding is 20 on every side for the first two sizes GetSize chooses from and
                    // 15 for the last two.
                    _entireLayout = new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Spacing = 0,
                        BackgroundColor = Color.White,
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness>
                        {
                            new Thickness(20),
                            new Thickness(20),
                            new Thickness(15),
                            new Thickness(15)
                        })
                    };

                    _entireLayout.Children.Add(LicensesListView);
                }
                return _entireLayout;
            }
        }

        ListView LicensesListView
        {
            get
            {
                if (_licensesListView == null)
                {
                    _licensesListView = new ListView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HasUnevenRows = false

                    };

                    _licensesListView.BackgroundColor = Color.White;
                    _licensesListView.SeparatorColor = SharelinkApp.GetColor("ListSeparator");
                    _licensesListView.ItemTemplate = new DataTemplate(typeof(NameSubTitleCell));

                    // A tap does nothing when no item is selected; otherwise the selection is
                    // cleared before the item's command runs.
                    _licensesListView.ItemTapped += (sender, e) =>
                    {
                        if (_licensesListView.SelectedItem == null)
                        {
                            return;
                        }

                        // Items that are not MenuItem instances, or have no command, are skipped
                        // by the null-conditional calls.
                        var aboutItem = e.Item as Model.MenuItem;
                        LicensesListView.SelectedItem = null;
                        aboutItem?.Command?.Execute(aboutItem?.Parameter);
                    };

                    // The path is resolved against the list's binding context, so the items come
                    // from the AboutItems property of whatever object that is.
                    _licensesListView.SetBinding(ListView.ItemsSourceProperty, "AboutItems");
                }

                return _licensesListView;
            }

        }

        /// <summary>
        /// Hands the cached layout to the base page as the content it shows at the bottom.
        /// </summary>
        protected override View BottomView => EntireLayout;



    }

}
