/*
 * Builds the cell for one group of managed content: a username heading stacked above an inner
 * ListView that shows the group's items. The inner list takes its items from the GroupContents
 * property of the cell's binding context and draws each one with ManageContentItemTemplate. Both
 * parts are created lazily, and the constructor is the first to request them.
 */
using Xamarin.Forms;
using Xamarin.Essentials;

using Lanterex.Platform;

using Sharelink.Data.Abstractions.Collections;
using Sharelink.Data.Abstractions.ViewModels;
using static Sharelink.Data.Abstractions.Models;
using Sharelink.Infrastructure.Views.Controls;

namespace Sharelink.Infrastructure.Views
{
    public class ManageContentGroupTemplate : ViewCell
    {
        SharelinkLabel _usernameLabel;
        ListView _manageContentCardListView;

        public ManageContentGroupTemplate()
        {
            View = new StackLayout()
            {
                BackgroundColor = Color.Transparent,
                Spacing = 5,
                Padding = 0,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,

                Children =
                {
                    UsernameLabel,
                    ManageContentCardListView
                }
            };
        }

        SharelinkLabel UsernameLabel
        {
            get
            {
                if (_usernameLabel is null)
                {
                    // Created once and then reused. TextColor is set after GetLabel runs, so the
                    // text ends up white on blue rather than the dark grey passed in.
                    _usernameLabel = SharelinkApp.Labels.GetLabel(
                        "UserName", Color.DarkGray, FontAttributes.None,
                        SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Micro, NamedSize.Small));
                    _usernameLabel.BackgroundColor = Color.Blue;
                    _usernameLabel.TextColor = Color.White;
                }

                return _usernameLabel;
            }
        }

        internal ListView ManageContentCardListView
        {
            get
            {
                if (_manageContentCardListView is null)
                {
                    _manageContentCardListView = new ListView()
                    { ItemTemplate = new DataTemplate(typeof(ManageContentItemTemplate)) };

                    // The path is resolved against the binding context that the inner list
                    // inherits from this group cell, so each group supplies its own items.
                    _manageContentCardListView
                    .SetBinding(ItemsView<Cell>.ItemsSourceProperty, "GroupContents", BindingMode.Default);
                }

                return _manageContentCardListView;
            }
        }
    }
}
