/*
 * Shows a popup menu of actions for one discovered device: toggling its favorite and default
 * status, optionally removing it from a list, opening its login settings, and cancelling. The
 * constructor stores the device view model as the binding context and as the source of the row
 * commands. It then builds the menu frame lazily through FrameContainer and places it in a
 * transparent absolute layout. Each action row lays a transparent button over an icon-and-label
 * stack; the button runs its command and its Clicked handler pops all popups. A static IsOpen flag
 * tracks whether a menu is showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Lanterex;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Extensions;
using static Sharelink.Data.Abstractions.Icons;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Plugin.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    public class MoreContextMenuPopupPage : PopupPage
    {
        /// <summary>
        /// Read by FrameContainer to decide on the Remove row, its extra row definition and the
        /// taller frame height, so it must be set before the frame is first built.
        /// </summary>
        bool _hasRemoveOption = false;

        /// <summary>
        /// Static, so it is shared by every instance: it is set on construction and on appearing,
        /// and cleared by whichever instance disappears.
        /// </summary>
        public static bool IsOpen { get; private set; }

        Frame _frameContainer;

   
        /// <summary>
        /// Supplies the relationship flags that choose the row labels and the commands the rows
        /// run; it is fixed for the popup's lifetime.
        /// </summary>
        readonly IDiscoveredDeviceViewModel MaylakeDevice;

        public MoreContextMenuPopupPage(IDiscoveredDeviceViewModel d, bool hasRemoveOption = false)
        {
            IsOpen = true;

            if (d == null)
            {
                throw new ArgumentNullException("'IDiscoveredDeviceViewModel' cannot be null");
            }

            // Must be assigned before FrameContainer is read below, because building the rows
            // reads this device's Relationship and commands.
            MaylakeDevice = d;
            BindingContext = d;

            _hasRemoveOption = hasRemoveOption;

            BackgroundColor = Color.Transparent;
            AbsoluteLayout l = new AbsoluteLayout();
            l.BackgroundColor = Color.Transparent;

            // First read of FrameContainer, which builds and caches the frame from the device and
            // remove-option values stored above.
            l.Children.Add(FrameContainer);

            Content = l;

            SetContentLocation();
        }

        /// <summary>
        /// Runs from the constructor after Content is assigned; subclasses can override it to place
        /// the menu somewhere other than the centre.
        /// </summary>
        protected virtual void SetContentLocation()
        {
            Content.HorizontalOptions = LayoutOptions.Center;
            Content.VerticalOptions = LayoutOptions.Center;
        }

        /// <summary>
        /// The single-column grid puts the icon-and-label stack and the button in the same cell;
        /// the button is added second so it sits on top and takes taps across the whole row.
        /// </summary>
        Grid GetRowGrid(string source, string text, ICommand command)
        {
            DiscoveryItemMenuButton b = new DiscoveryItemMenuButton()
            {
                Margin = 1.5,
                BackgroundColor = Color.Transparent,
                Command = command
            };

            // Closes every popup, this menu included, whenever a row is tapped, in addition to the
            // row's own command.
            b.Clicked += async (s, e) =>
            {
                await NavigationService.PopAllPopupAsync(true);
            };

            Grid g = new Grid();
            g.VerticalOptions = LayoutOptions.Center;
            g.HorizontalOptions = LayoutOptions.FillAndExpand;
            g.Padding = new Thickness(0, 0, 0, 0);
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });

            g.Children.Add(GetButtonContents(source, text));
            g.Children.Add(b);

            return g;
        }

        Image GetRowIcon(string source)
        {
            Image img = new Image
            {
                Margin = new Thickness(15, 0, 6, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            // GetSize picks one of the four candidates, so the icon is 40 square for the first two
            // and 32 square for the last two.
            img.WidthRequest = SharelinkApp.Size.GetSize(new List<double> { 40, 40, 32, 32 });
            img.HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 40, 40, 32, 32 });

            img.Aspect = Aspect.AspectFit;
            img.Source = source;

            return img;
        }

        SharelinkLabel GetButtonLabel(string text)
        {
            // The label is created with empty text and the row text is assigned afterwards.
            SharelinkLabel l = SharelinkApp.Labels.GetLabel(string.Empty, Color.Black, FontAttributes.None, SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Small, NamedSize.Medium));
            l.Text = text;
            l.HorizontalOptions = LayoutOptions.Start;
            l.VerticalOptions = LayoutOptions.Center;
            return l;


        }

        /// <summary>
        /// Wraps one view in a stack anchored to the bottom-right; here it holds the Cancel button.
        /// </summary>
        StackLayout GetSingleStack(Color c, View child)
        {
            StackLayout s = new StackLayout();
            s.Padding = 0.0;
            s.VerticalOptions = LayoutOptions.End;
            s.HorizontalOptions = LayoutOptions.End;
            s.Children.Add(child);
            return s;
        }

        StackLayout GetButtonContents(string source, string text)
        {
            StackLayout s = new StackLayout() { Orientation = StackOrientation.Horizontal };
            s.VerticalOptions = LayoutOptions.FillAndExpand;
            s.HorizontalOptions = LayoutOptions.FillAndExpand;

            s.Children.Add(GetRowIcon(source));
            s.Children.Add(GetButtonLabel(text));

            return s;
        }

        /// <summary>
        /// Built once on first read and then cached, so labels and layout reflect the device state
        /// and options at that moment; subclasses may supply a different frame.
        /// </summary>
        protected virtual Frame FrameContainer
        {
            get
            {
                if (_frameContainer == null)
                {
                    HyperlinkButton cancel = new HyperlinkButton()
                    {
                        IsUpperCase = true,
                        WidthRequest = 90,
                        TextColor = SharelinkApp.GetColor("Primary"),
                        Margin = SharelinkApp.Size.GetSize(new List<Thickness>
                        {
                           new Thickness(0, 0, 20, 20),
                           new Thickness(0, 0, 20, 20),
                           new Thickness(0, 0, 20, 20),
                           new Thickness(0, 0, 20, 20)
                        }),
                        Text = "CANCEL",
                        VerticalOptions = LayoutOptions.End,
                        HorizontalOptions = LayoutOptions.End
                    };

                    cancel.Clicked += async (s, e) =>
                    {
                        await NavigationService.PopAllPopupAsync(true);
                    };

                    Grid grid = new Grid
                    {
                        IsClippedToBounds = true,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        RowSpacing = 5
                    };

                    // Two Auto rows for favorite and default, an optional Auto row for remove,
                    // then a Star row that absorbs the remaining height.
                    grid.RowDefinitions = new RowDefinitionCollection();

                    grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                    grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

                    if (_hasRemoveOption)
                    {
                        grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                    }

                    grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });

                    // r advances once per child: without the remove option Login is row 2 and
                    // Cancel row 3; with it they move to rows 3 and 4.
                    int r = 0;
                    // The label is chosen from the current flags, for example a device already
                    // flagged Favorite shows "Clear Favorite".
                    grid.Children.Add(GetRowGrid(Row.FavoriteDevice, MaylakeDevice.Relationship.Has(DiscoveryRelationshipFlags.Favorite) ? "Clear Favorite" : "Set as Favorite", MaylakeDevice.SetFavoriteCommand), 0, r++);
                    grid.Children.Add(GetRowGrid(Row.DefaultDevice, MaylakeDevice.Relationship.Has(DiscoveryRelationshipFlags.Default) ? "Undo Default" : "Make as Default", MaylakeDevice.SetDefaultCommand), 0, r++);

                    if (_hasRemoveOption)
                    {
                        grid.Children.Add(GetRowGrid(Row.RemoveFromList, "Remove from List", MaylakeDevice.DeleteCommand), 0, r++);

                    }

                    grid.Children.Add(GetRowGrid(Row.LoginSettings, "Login Settings", LoginSettingsCommand), 0, r++);    


                    grid.Children.Add(GetSingleStack(Color.Green, cancel), 0, r++);

                    _frameContainer = new Frame
                    {
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness>
                        {
                           new Thickness(0, 20, 0, 0),
                           new Thickness(0, 20, 0, 0),
                           new Thickness(0, 20, 0, 0),
                           new Thickness(0, 20, 0, 0)
                        }),
                        WidthRequest = SharelinkApp.Size.GetSize(new List<double>
                        {
                            250,
                            250,
                            200,
                            200
                        }),
                        HorizontalOptions = LayoutOptions.Center,
                        BackgroundColor = Color.White,
                        Content = grid
                    };

                    // The frame is 300 or 280 tall with the Remove row and 260 or 220 without it,
                    // depending on which size GetSize selects.
                    if (_hasRemoveOption)
                    {
                        _frameContainer.HeightRequest = SharelinkApp.Size.GetSize(new List<double>
                        {
                            300,
                            300,
                            280,
                            280
                        });
                    }
                    else
                    {
                        _frameContainer.HeightRequest = SharelinkApp.Size.GetSize(new List<double>
                        {
                            260,
                            260,
                            220,
                            220
                        });
                    }

                    
                }

                return _frameContainer;
            }
        }

        /// <summary>
        /// Created on first access and reused; it runs ExecuteLoginSettingsCommandAsync with the
        /// command parameter.
        /// </summary>
        ICommand loginSettingsCommand = null;
        [JsonIgnore]
        public ICommand LoginSettingsCommand => loginSettingsCommand ?? (loginSettingsCommand = new RelayCommand<string>(async t => await ExecuteLoginSettingsCommandAsync(t), false));


        /// <summary>
        /// Pushes a login settings page for this device onto the navigation of the application's
        /// main page.
        /// </summary>
        async Task ExecuteLoginSettingsCommandAsync(string arg)
        {
            LoginSettingsForDevicePage lsp = new LoginSettingsForDevicePage(MaylakeDevice, true);
            await NavigationService.PushAsync(Xamarin.Forms.Application.Current.MainPage.Navigation, lsp, true);
        }

        /// <summary>
        /// Replaces the base hook with a 1 ms delay and does no other work.
        /// </summary>
        protected override async void OnDisappearingAnimationBegin()
        {
            await Task.Delay(1);
        }


        /// <summary>
        /// Replaces the base hook with a 1 ms delay and does no other work.
        /// </summary>
        protected override async void OnAppearingAnimationEnd()
        {
            await Task.Delay(1);
        }

        // Invoked when background is clicked
        protected override bool OnBackgroundClicked()
        {
            // Return false if you don't want to close this popup page when a background of the popup page is clicked
            return true;
        }

        // Invoked when the Popup is appearing.
        protected override void OnAppearing()
        {
            // Set again here so a popup that is shown again reports as open after an earlier
            // disappearance cleared the flag.
            IsOpen = true;
            base.OnAppearing();
        }

        // Invoked when the Popup is Disappearing.
        protected override void OnDisappearing()
        {
            // Cleared regardless of whether another menu instance is still showing.
            IsOpen = false;
            base.OnDisappearing();
        }
    }
}
