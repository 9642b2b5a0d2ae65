/*
 * Builds a toolbar row for the discovery screen: a star-width first column that stays empty and
 * three fixed-width icon columns holding add-device, sort and search cells. Each cell stacks a
 * transparent button over an icon, and the sort cell also places a hidden picker bound to the
 * discovery view model between them. A shared isLoadingDialog flag makes add and search taps do
 * nothing while one is in progress. The flag is cleared when the awaited task finishes or when a
 * "CloseAddDevicePage" ClosePageMessage arrives. The search popup reports its selection back
 * through OnItemSelectedSearchHandler, which closes the popup and connects the chosen device.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Sharelink.Infrastructure.Toolkit.Services;
using Rg.Plugins.Popup.Pages;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Plugin;
using Lanterex.Platform;
using Sharelink.Data.Abstractions.ViewModels;
using Lanterex.Platform.Messaging;
using Sharelink.Infrastructure.Messages;
using Lanterex.Platform.Abstractions;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Infrastructure.Views
{
    internal class DiscoveryAddSortSearchLayout : Grid
    {
        BorderlessPicker _sortPicker;
        Grid _addDeviceCell;
        Grid _sortCell;
        Grid _searchCell;
        Button _addButton;
        Button _sortButton;
        Button _searchButton;
        /// <summary>
        /// Read only by the search selection handler, which uses it to check whether the parent's
        /// Container has content before connecting.
        /// </summary>
        readonly DiscoveryFilterContainer ParentGrid;

        /// <summary>
        /// Set before an add or search action starts and reset afterwards, so repeated taps are
        /// ignored rather than opening a second dialog.
        /// </summary>
        bool isLoadingDialog;

        /// <summary>
        /// Resolved from the locator on every access instead of being cached; the constructor also
        /// uses it as BindingContext so the picker's bindings resolve against it.
        /// </summary>
        IDiscoveryViewModel Vm => Locator.Current.Discovery;

        public DiscoveryAddSortSearchLayout(DiscoveryFilterContainer p)
        {
            ParentGrid = p;
            RowSpacing = 0;
            ColumnSpacing = SharelinkApp.Size.GetSize(new List<double> { 10, 10, 5, 5 });
            Padding = SharelinkApp.Size.GetSize(new List<Thickness> {
                        new Thickness(0, 0, 20, 0),
                        new Thickness(0, 0, 20, 0),
                        new Thickness(0, 0, 20, 0),
                        new Thickness(0, 0, 20, 0),
                    });

            // The star column takes all leftover width, which pushes the three icon columns
            // against the right edge.
            ColumnDefinitions = new ColumnDefinitionCollection {
                new ColumnDefinition { Width = GridLength.Star },
                GetCustomColumnDefinitionForIcon(),
                GetCustomColumnDefinitionForIcon(),
                GetCustomColumnDefinitionForIcon()
            };

            // The row height is fixed at 55 here, while the spacing and padding come from the size
            // helper.
            HeightRequest = 55;
            BackgroundColor = SharelinkApp.GetColor("Primary");
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            // Must be set so the picker bindings ("SubTitle", "SortItemsAndDirection",
            // "SelectedSortItemAndDirection") and the bound sort icon resolve, since children
            // inherit this context.
            BindingContext = Vm;

            // Reading these properties creates each cell on first use, so the cells and their
            // buttons are built here, in columns 1 to 3 of row 0.
            Children.Add(AddDeviceCell, 1, 0);
            Children.Add(SortCell, 2, 0);
            Children.Add(SearchCell, 3, 0);

            // Resets the loading flag when the add-device page announces that it closed.
            CrossMessaging.Current.Register<ClosePageMessage>(this, "CloseAddDevicePage", x => SetIsLoadingActionHandler(false), false);
        }

        /// <summary>
        /// Created on first access. Every get, including the one from the sort button's tap,
        /// re-syncs the selected index with the view model.
        /// </summary>
        BorderlessPicker BorderlessSortPicker
        {
            get
            {
                if (_sortPicker == null)
                {
                    // The transparent text and background keep the picker invisible over the sort
                    // icon, so only its selection list appears when it gets focus.
                    _sortPicker = new BorderlessPicker
                    {
                        TextColor = Color.Transparent,
                        BackgroundColor = Color.Transparent,
                        Title = string.Empty,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions   = LayoutOptions.FillAndExpand,
                        ItemDisplayBinding = new Binding("Title")
                    };

                    // Runs the sort command with a null parameter whenever the index changes,
                    // including changes made by SetSortPickerSelectedIndex.
                    _sortPicker.SelectedIndexChanged += (s, e) => {
                        Vm.SortCommandWithDirection.Execute(null);
                    };

                    _sortPicker.SetBinding(Picker.TitleProperty, new Binding("SubTitle"));
                    _sortPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("SortItemsAndDirection"));
                    _sortPicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedSortItemAndDirection", BindingMode.TwoWay));
                }

                SetSortPickerSelectedIndex();

                return _sortPicker;
            }
        }

        /// <summary>
        /// If the result is -1 there is no title match, and the picker keeps its current index.
        /// </summary>
        void SetSortPickerSelectedIndex()
        {
            int sortPickerSelectedIndex = GetSortPickerIndexOfSortItemsAndDirection();

            if(sortPickerSelectedIndex != -1)
            {
                _sortPicker.SelectedIndex = sortPickerSelectedIndex;
            }
        }

        /// <summary>
        /// Matches items by Title, not by reference. For items titled A, B and C, a selected item
        /// titled B gives 1 and one titled D gives -1. A null selection returns 0, which picks the
        /// first item.
        /// </summary>
        int GetSortPickerIndexOfSortItemsAndDirection()
        {
            int index = 0;
            if (Vm.SelectedSortItemAndDirection == null)
            {
                return index;
            }

            foreach (var item in Vm.SortItemsAndDirection)
            {
                if ((item as Sharelink.Plugin.Abstractions.ViewModelBase).Title == Vm.SelectedSortItemAndDirection.Title)
                {
                    return index;
                }

                ++index;
            }

            return -1;
        }

        BoxView GetBoxView(Color c)
        {
            var b = new BoxView();
            b.HorizontalOptions = LayoutOptions.FillAndExpand;
            b.VerticalOptions   = LayoutOptions.FillAndExpand;
            b.BackgroundColor   = c;
            return b;
        }

        ColumnDefinition GetCustomColumnDefinitionForIcon()
        {
            return new ColumnDefinition { Width = new GridLength(GetColumnDefinitionWidthForIcon(), GridUnitType.Absolute) };
        }

        /// <summary>
        /// Tablets get 32-unit icon columns and every other idiom gets 40.
        /// </summary>
        double GetColumnDefinitionWidthForIcon()
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                return 32;
            }
            return 40;
        }

        /// <summary>
        /// Hides or shows both the cell and its button together.
        /// </summary>
        internal void SetAddButtonVisibility(bool visible)
        {
            AddDeviceCell.IsVisible = visible;
            AddButton.IsVisible = visible;
        }

        Grid AddDeviceCell
        {
            get
            {
                if (_addDeviceCell == null)
                {
                    // The cell starts hidden. The field is assigned before SetAddButtonVisibility
                    // runs, so that call's read of AddDeviceCell returns this grid instead of
                    // building another one.
                    _addDeviceCell = CombinedCell(AddButton, GetImage("icn_toolbar_add.png"), false);
                    SetAddButtonVisibility(false);
                }

                return _addDeviceCell;
            }

        }

        Grid SortCell
        {
            get
            {
                if (_sortCell == null)
                {
                    // All three children share cell (0,0), and later children sit on top: the icon
                    // is at the bottom, the invisible picker is in the middle, and the button on
                    // top receives taps.
                    _sortCell = new Grid
                    {
                        IsVisible = true,
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        Padding = 0,
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };

                    // The "DiscoveryFilterIcon" binding replaces the static sort image with a
                    // value from the view model.
                    _sortCell.Children.Add(GetImage("icn_toolbar_sort.png", "DiscoveryFilterIcon"), 0, 0);
                    _sortCell.Children.Add(BorderlessSortPicker, 0, 0);
                    _sortCell.Children.Add(SortButton, 0, 0);
                }

                return _sortCell;
            }
        }

        Grid SearchCell
        {
            get
            {
                if (_searchCell == null)
                {
                    _searchCell = CombinedCell(SearchButton, GetImage("icn_toolbar_search.png"));
                }

                return _searchCell;
            }
        }

        Button AddButton
        {
            get
            {
                if (_addButton == null)
                {
                    _addButton = GetButton();

                    // Ignores taps while a dialog is loading. ContinueWith clears the flag once
                    // AddManualDevice completes, whether it succeeded or failed.
                    _addButton.Clicked += async (s, e) => {
                        if (isLoadingDialog)
                            return;

                        SetIsLoadingActionHandler(true);
                        await Locator.Current.ConnectDeviceService.AddManualDevice()
                            .ContinueWith(d => SetIsLoadingActionHandler(false));
                    };
                }

                return _addButton;
            }
        }

        Button SortButton
        {
            get
            {
                if (_sortButton == null)
                {
                    _sortButton = GetButton();
                    // Focusing the hidden picker opens its list, and the index is synced again so
                    // the list shows the view model's current choice.
                    _sortButton.Clicked += (s, e) => {
                        BorderlessSortPicker.Focus();
                        SetSortPickerSelectedIndex();
                    };
                }

                return _sortButton;
            }
        }

        void SetIsLoadingActionHandler(bool isloading)
        {
            isLoadingDialog = isloading;
        }

        Button SearchButton
        {
            get
            {
                if (_searchButton == null)
                {
                    _searchButton = GetButton();
                    _searchButton.IsEnabled = true;

                    _searchButton.Clicked += async (s, e) => {
                        if (isLoadingDialog)
                            return;

                        SetIsLoadingActionHandler(true);
                        // The popup receives OnItemSelectedSearchHandler as its callback. The flag
                        // is cleared when the push task finishes, whatever its outcome.
                        await NavigationService.PushPopupAsync(new DiscoverySearchPage(OnItemSelectedSearchHandler), true)
                            .ContinueWith(d => SetIsLoadingActionHandler(false));
                    };
                }

                return _searchButton;
            }
        }

        /// <summary>
        /// Returns early unless the sender is the search popup. The popup is removed before
        /// connecting, and the connection is skipped when the parent container or its content is
        /// null. A selection that isn't an IDiscoveredDeviceViewModel is passed on as null.
        /// </summary>
        async void OnItemSelectedSearchHandler(object sender, SelectedItemChangedEventArgs e)
        {
            var ds = sender as DiscoverySearchPage;
            if (ds == null)
                return;
            await NavigationService.RemovePopupPageAsync(ds, true);

            if (ParentGrid.Container == null || ParentGrid.Container.Content == null) { return; }
            await Locator.Current.ConnectDeviceService.Connect(ConnectWizardViewType.NONE, e.SelectedItem as IDiscoveredDeviceViewModel);
        }

        /// <summary>
        /// The image goes under the button so the transparent button takes every tap on the icon.
        /// Cells are visible unless the caller passes false.
        /// </summary>
        Grid CombinedCell(Button b, Image i, bool visible = true)
        {
            var grid = new Grid {
                IsVisible = visible,
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = 0,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions   = LayoutOptions.CenterAndExpand};
            grid.Children.Add(i, 0, 0);
            grid.Children.Add(b, 0, 0);
            return grid;
        }

        /// <summary>
        /// A non-empty binding path replaces the static source with a value from the
        /// BindingContext.
        /// </summary>
        Image GetImage(string source, string binding = "")
        {
            var statefulImageControl = new Image
            {
                WidthRequest = GetIconWidthAndHeightRequest(),
                HeightRequest = GetIconWidthAndHeightRequest(),
                Source = source,
                Aspect = Aspect.Fill
            };

            if (!string.IsNullOrEmpty(binding)) { statefulImageControl.SetBinding(Image.SourceProperty, binding); }

            return statefulImageControl;
        }

        /// <summary>
        /// Returns 32 on desktop and 24 on every other idiom; the iOS checks give the same values
        /// as the fallbacks.
        /// </summary>
        int GetIconWidthAndHeightRequest()
        {
            if (Device.Idiom == TargetIdiom.Desktop)
            {
                if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
                {
                    return 32;
                }

                return 32;
            }

            if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
            {
                return 24;
            }

            return 24;
        }

        /// <summary>
        /// Fills its cell so the whole icon area responds to taps.
        /// </summary>
        Button GetButton()
        {
            return new DiscoveryFilterButton {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
        }
    }
}
