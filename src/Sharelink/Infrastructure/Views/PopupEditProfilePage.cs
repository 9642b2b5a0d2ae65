/*
 * Shows the edit-profile menu as a popup page. Its bottom area is a white, padded, scrolling list
 * of the view model's EditProfileItems. The list and the bottom view are each built once, on first
 * access, and then cached in fields. Tapping a row clears the selection and runs that row's
 * command with its Parameter. Navigation is therefore done by the view model's commands, not by
 * this page.
 */
using Lanterex.Forms.Controls;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using static Sharelink.Data.Abstractions.Models;
using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.ViewModels;
using Xamarin.Forms;
using MenuItem = Sharelink.Infrastructure.Model.MenuItem;

namespace Sharelink.Infrastructure.Views
{
    public class PopupEditProfilePage : ContentPageBase<EditProfileViewModel>
    {
        /// <summary>
        /// Cached list; it is created on the first read of EditProfileListView and reused after
        /// that.
        /// </summary>
        private ListView _editProfileListView;

        private ContentView _bottomView;

        public PopupEditProfilePage(EditProfileViewModel viewModel, bool isFromDiscoveryPage = false)
           : base(viewModel, isFromDiscoveryPage)
        {

        }

        /// <summary>
        /// Names the image file for the page's close control, replacing the base class value.
        /// </summary>
        protected override string CloseImageSource
        {
            get
            {
                return "icn_menu_caret_FFFFFF.png";
            }
        }

        private ListView EditProfileListView
        {
            get
            {
                if (_editProfileListView == null)
                {
                    _editProfileListView = new ListView()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,

                        HasUnevenRows = false,
                        BackgroundColor = Color.White,

                        SeparatorColor = SharelinkApp.GetColor("ListSeparator"),
                        ItemTemplate = new DataTemplate(typeof(NameSubTitleCell)),
                    };

                    // The early return skips taps made while nothing is selected. Otherwise the
                    // selection is cleared before the command runs, so the row does not stay
                    // highlighted. The null-conditional calls turn a tap on a non-MenuItem item,
                    // or on a row without a command, into a no-op.
                    _editProfileListView.ItemTapped += (sender, e) =>
                    {
                        if (_editProfileListView.SelectedItem == null)
                        {
                            return;
                        }

                        var r = e.Item as MenuItem;

                        EditProfileListView.SelectedItem = null;
                        r?.Command?.Execute(r?.Parameter);
                    };

                    // Bound by property name, so ItemsSource resolves against the binding context
                    // the list inherits from the page.
                    _editProfileListView.SetBinding(ListView.ItemsSourceProperty, nameof(EditProfileViewModel.EditProfileItems));
                }

                return _editProfileListView;
            }
        }

        protected override View BottomView
        {
            get
            {
                if (_bottomView == null)
                {
                    // The list sits inside a ScrollView whose padding is whichever of the four
                    // Thickness options SharelinkApp.Size.GetSize returns.
                    _bottomView = new ContentView()
                    {
                        BackgroundColor = Color.White,

                        Content = new ScrollView()
                        {
                            Padding = SharelinkApp.Size.GetSize<Thickness>(new System.Collections.Generic.List<Thickness>() { new Thickness(40), new Thickness(40), new Thickness(20), new Thickness(20) }),

                            Content = EditProfileListView
                        }
                    };
                }

                return _bottomView;
            }
        }
    }
}
