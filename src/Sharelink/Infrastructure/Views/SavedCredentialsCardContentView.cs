/*
 * Draws one saved-credential card as a three-column grid of host name, address and delete icon.
 * SetDiscoveredDeviceViewModel stores the device view model and listens for its PropertyChanged.
 * It shows the address unless PasswordMaskMode is on, in which case the address label is empty,
 * and the handler repeats that choice when PasswordMaskMode changes. Tapping the delete icon shows
 * a toast naming the host from the card's BindingContext. Child views are created on first access
 * and cached, and the constructor triggers the grid's construction.
 */
using Sharelink.Infrastructure.Views.Controls;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using Lanterex.Platform;
using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Infrastructure.Views
{
    internal class SavedCredentialsCardContentView : ContentView
    {
        SharelinkLabel _ipLabel;
        SharelinkLabel _hostNameLabel;
        SharelinkImageButton _deleteIcon;
        Grid _cardGrid;

        protected IDiscoveredDeviceViewModel ViewModel { get; private set; }

        internal void SetDiscoveredDeviceViewModel(IDiscoveredDeviceViewModel vm)
        {
            ViewModel = vm;
            // A null view model is stored, but nothing is subscribed or updated, so the address
            // label keeps its previous text.
            if (ViewModel == null)
            {
                return;
            }

            // Removing before adding keeps a single subscription when the same view model is set
            // more than once.
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
			ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            IPLabel.Text = ViewModel.Model.PasswordMaskMode ? string.Empty : ViewModel.Model.IPAddress;
        }

		void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
            if (ViewModel == null)
            {
                return;
            }
            
			// nameof yields only the last segment, "PasswordMaskMode", so this matches that name
			// when the device view model itself raises it.
			if (e.PropertyName == nameof(ViewModel.Model.PasswordMaskMode))
			{
                IPLabel.Text = ViewModel.Model.PasswordMaskMode ? string.Empty : ViewModel.Model.IPAddress;
			}
		}

        public SavedCredentialsCardContentView()
        {
            // Outer card view
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.StartAndExpand;
            // Reading CardGrid here builds the grid and its three children during construction.
            Content = CardGrid;
        }

        public Grid CardGrid
        {
            get
            {
                if (_cardGrid == null)
                {
                    // Columns split the width two to one between host name and address, with a
                    // fixed-width last column for the delete icon.
                    _cardGrid = new Grid()
                    {
                        HeightRequest = 78,
                        BackgroundColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        ColumnSpacing = SharelinkApp.Size.GetSize<double>(10, 20),
                        RowSpacing = 0,
                        Padding = SharelinkApp.Size.GetSize<Thickness>(new List<Thickness> { new Thickness(20, 0, 40, 0), new Thickness(20, 0, 40, 0), new Thickness(10, 0, 20, 0), new Thickness(10, 0, 20, 0) }),
                        ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            GetCustomColumnDefinitionForIcon(),
                        },
                    };

                    _cardGrid.Children.Add(HostNameLabel, 0, 0);
                    _cardGrid.Children.Add(IPLabel, 1, 0);
                    _cardGrid.Children.Add(DeleteIcon, 2, 0);
                    // Opacity is computed from the bound Relationship through
                    // NotReachableConverter and applies to the whole card, including the delete
                    // icon.
                    _cardGrid.SetBinding(OpacityProperty, "Relationship", BindingMode.OneWay, converter: DiscoveryFilterContainer.NotReachableConverter);
                }
                return _cardGrid;
            }
        }

        BoxView GetBoxView(Color c)
        {
            return new BoxView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = c,
            };
        }

        ColumnDefinition GetCustomColumnDefinitionForIcon()
        {
            // The icon column is 32 units wide on phones and 40 on other idioms; the delete button
            // is requested with the sizes 40 and 32.
            return new ColumnDefinition { Width = new GridLength(Device.Idiom == TargetIdiom.Phone ? 32 : 40, GridUnitType.Absolute) };
        }

        SharelinkImageButton DeleteIcon
        {
            get
            {
                if (_deleteIcon == null)
                {
                    _deleteIcon = SharelinkApp.ImageButtons.GetImageButton("DeleteIcon", "ClearRememberMeAndRemoveFromRememberMeListCommand", new Tuple<int, int>(40, 32), string.Empty, null);
                    _deleteIcon.Clicked += (s, e) =>
                    {
                        // BindingContext must be an IDiscoveredDeviceViewModel when the icon is
                        // clicked; otherwise the cast gives null and reading Model throws.
                        DisplaySuccessMessage(string.Format("Removed login settings for {0}", (BindingContext as IDiscoveredDeviceViewModel).Model.HostName));
                    };
                }
                return _deleteIcon;
            }
        }

        SharelinkLabel HostNameLabel
        {
            get
            {
                if (_hostNameLabel == null)
                {
                    _hostNameLabel = SharelinkApp.Labels.GetLabel("Model.HostName", Color.Black);
                    _hostNameLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                    // Long host names are shortened in the middle so that both ends stay visible.
                    _hostNameLabel.LineBreakMode = LineBreakMode.MiddleTruncation;
                }
                return _hostNameLabel;
            }
        }

        SharelinkLabel IPLabel
        {
            get
            {
                if (_ipLabel == null)
                {
                    _ipLabel = SharelinkApp.Labels.GetLabel("Model.AddressField", Color.Black);
                    _ipLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                    _ipLabel.LineBreakMode = LineBreakMode.MiddleTruncation;
                }
                return _ipLabel;
            }
        }


        /// <summary>
        /// Uses the same schedule as the page base helper: immediate on Android, 0.25 seconds
        /// elsewhere, fired once and shown on the main thread.
        /// </summary>
        protected virtual void DisplaySuccessMessage(string message)
        {
            Device.StartTimer(TimeSpan.FromSeconds(CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android ? 0.00 : 0.25), () =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupClearedSettingsPageController.DisplayToastMessage(message);
                });

                return false;
            });
        }
    }
}
