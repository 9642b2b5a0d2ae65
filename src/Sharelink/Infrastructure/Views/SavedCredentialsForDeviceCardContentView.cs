/*
 * Builds a one-row card showing a saved credential parameter's type and value beside a delete
 * button, for a list whose bound items are credential entries. The constructor reads the lazily
 * built grid, so the labels, the button and the opacity binding are created once for each card.
 * Tapping delete runs a bound command and, in a click handler, looks up the remembered device by
 * MAC address in the discovery history. When that device's credentials no longer ask to be
 * remembered, it is removed from the history, and a toast confirms the deletion after a
 * platform-dependent delay.
 */
using Sharelink.Infrastructure.Views.Controls;
using Xamarin.Forms;
using Sharelink.Infrastructure.Model;
using System.Linq;
using System;
using System.Collections.Generic;
using Lanterex.Platform;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.ViewModels;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Card for one saved credential parameter: its type, its value and a delete button.
    /// </summary>
    internal class SavedCredentialsForDeviceCardContentView : ContentView
    {
        /// <summary>
        /// Cached child views and grid, each created on the first read of its property and reused
        /// after that.
        /// </summary>
        SharelinkLabel _parameterTypeLabel;
        SharelinkLabel _parameterValueLabel;
        SharelinkImageButton _deleteIcon;
        Grid _cardGrid;

        public SavedCredentialsForDeviceCardContentView()
        {
            // Outer card view
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.StartAndExpand;
            // Reading CardGrid here triggers its lazy build, so every child exists before any
            // binding context arrives.
            Content = CardGrid;
        }

        public Grid CardGrid
        {
            get
            {
                if (_cardGrid == null)
                {
                    // The star widths split the space left after the fixed icon column 2:1, so 240
                    // free units give the type 160 and the value 80.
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

                    // Type, value and delete button fill columns 0, 1 and 2 of the single row.
                    _cardGrid.Children.Add(ParameterTypeLabel, 0, 0);
                    _cardGrid.Children.Add(ParameterValueLabel, 1, 0);
                    _cardGrid.Children.Add(DeleteIcon, 2, 0);
                    // The opacity binding path is resolved against the credential item bound to
                    // this card.
                    _cardGrid.SetBinding(OpacityProperty, "Relationship", BindingMode.OneWay, converter: DiscoveryFilterContainer.NotReachableConverter);
                }
                return _cardGrid;
            }
        }

        /// <summary>
        /// The icon column is 32 units wide on phones and 40 elsewhere, matching the two sizes 40
        /// and 32 passed to the delete button.
        /// </summary>
        ColumnDefinition GetCustomColumnDefinitionForIcon()
        {
            return new ColumnDefinition { Width = new GridLength(Device.Idiom == TargetIdiom.Phone ? 32 : 40, GridUnitType.Absolute) };
        }

        SharelinkImageButton DeleteIcon
        {
            get
            {
                if (_deleteIcon == null)
                {
                    // The command runs with the cell's "CredentialSavedValues" binding as its
                    // parameter. The click handler below runs next to it.
                    _deleteIcon = SharelinkApp.ImageButtons.GetImageButton("DeleteIcon", "ClearRememberMeAndRemoveFromRememberMeListCommand", new Tuple<int, int>(40, 32), string.Empty, "CredentialSavedValues");
                    _deleteIcon.Clicked += (s, e) =>
                    {
                        // Any binding context that is not a CredentialsSavedValues gives null
                        // here, and the handler then does nothing.
                        var credentialSavedValues = BindingContext as CredentialsSavedValues;
                        if (credentialSavedValues != null)
                        {
                            // get device from saved values
                            IDiscoveredDeviceViewModel discoveredDeviceViewModel = Locator.Current.Discovery.RememberMeHistory.Where(d => d.Model.MacAddress == credentialSavedValues.MacAddress).FirstOrDefault();
                            // FirstOrDefault yields null when no remembered device has this MAC
                            // address. In that case, and when the device has no Credentials
                            // object, nothing is removed and no message is shown.
                            if (discoveredDeviceViewModel != null && discoveredDeviceViewModel.Credentials != null)
                            {
                                // The device is removed from the history only when the remaining
                                // data no longer marks it as remembered, so deleting one parameter
                                // keeps the device while others remain.
                                if (!discoveredDeviceViewModel.Credentials.ShouldRemember)
                                {
                                    Locator.Current.Discovery.RemoveSingleDeviceFromRememberMeHistoryCommand.Execute(discoveredDeviceViewModel);
                                }

                                // For example, a ParameterType of Password on host printer01 gives
                                // "Removed Password for printer01".
                                DisplaySuccessMessage(string.Format("Removed {0} for {1}", credentialSavedValues.ParameterType, discoveredDeviceViewModel.Model.HostName));
                            }
                        }
                    };
                }
                return _deleteIcon;
            }
        }

        /// <summary>
        /// Binds to the item's ParameterType and shows it in the wide first column. Middle
        /// truncation keeps both ends of a long name visible.
        /// </summary>
        SharelinkLabel ParameterTypeLabel
        {
            get
            {
                if (_parameterValueLabel == null)
                {
                    _parameterValueLabel = SharelinkApp.Labels.GetLabel("ParameterType", Color.Black);
                    _parameterValueLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                    _parameterValueLabel.LineBreakMode = LineBreakMode.MiddleTruncation;
                }
                return _parameterValueLabel;
            }
        }

        /// <summary>
        /// Binds to ParameterValue for the narrower middle column, with the same truncation as the
        /// type label.
        /// </summary>
        SharelinkLabel ParameterValueLabel
        {
            get
            {
                if (_parameterTypeLabel == null)
                {
                    _parameterTypeLabel = SharelinkApp.Labels.GetLabel("ParameterValue", Color.Black);
                    _parameterTypeLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                    _parameterTypeLabel.LineBreakMode = LineBreakMode.MiddleTruncation;
                }
                return _parameterTypeLabel;
            }
        }

        /// <summary>
        /// Private and not virtual here, so a subclass cannot change how or when the toast appears.
        /// </summary>
        void DisplaySuccessMessage(string message)
        {
            // Android shows the toast immediately, while other platforms wait 0.25 seconds.
            Device.StartTimer(TimeSpan.FromSeconds(CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android ? 0.00 : 0.25), () =>
            {
                // Posting to the main thread returns at once, so the timer callback does not wait
                // for the toast before it returns false.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupClearedSettingsPageController.DisplayToastMessage(message);
                });

                // Returning false stops the timer after one run.
                return false;
            });
        }
    }
}
