/*
 * Provides a first-run profile step: a content view with a header label, a name entry bound to the
 * login view model's Name, and BACK and DONE buttons. The layout is built lazily through the View
 * property, and each control through its own cached property, so the constructor must set the
 * commands and view model before assigning Content. DONE runs the view model's LoginCommand,
 * clears the first-run flag and starts Load_With_ELS_Features. That method fetches ELS settings
 * from a configured, default or DNS-resolved host, then replaces the main page with a PIN page or
 * a discovery page.
 */
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Plugin.Abstractions;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Sharelink.Infrastructure.ViewModels;

namespace Sharelink.Infrastructure.Views.Onboarding
{
    class TempProfileContentView : ContentView
    {
        /// <summary>
        /// Cached root layout, built once by the View property.
        /// </summary>
        View view;
        BoxView underline;
        BorderlessEntry profileNameEntry;
        SharelinkLabel usernameLabel;

        /// <summary>
        /// Resolved once from Locator in the constructor. The entry and the DONE button use it as
        /// their BindingContext, so it must be set before View is first read.
        /// </summary>
        ILoginViewModel LoginViewModel;
        System.Windows.Input.ICommand skipCommand;
        System.Windows.Input.ICommand backCommand;

        /// <summary>
        /// backCmd becomes the BACK button's Command when the layout is built.
        /// </summary>
        public TempProfileContentView(System.Windows.Input.ICommand skipCmd, System.Windows.Input.ICommand backCmd)
        {
            skipCommand = skipCmd;
            backCommand = backCmd;
            LoginViewModel = Locator.Current.Login;
            // Reading View here builds the whole layout, which is why both commands and
            // LoginViewModel are assigned first. backCommand is read only at build time, so a
            // later change to the field does not reach the button.
            Content = View;
        }

        /// <summary>
        /// Lazily created 1.5-unit line under the entry. ProfileNameEntry's focus handler recolors
        /// this same instance, so it must remain a single cached object.
        /// </summary>
        BoxView Underline
        {
            get
            {
                if (underline == null)
                {
                    underline = new BoxView
                    {
                        VerticalOptions = LayoutOptions.Center,
                        Opacity = 0.4,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = 1.5,
                        BackgroundColor = Color.LightGray
                    };
                }
                return underline;
            }
        }

        BorderlessEntry ProfileNameEntry
        {
            get
            {
                if (profileNameEntry == null)
                {
                    profileNameEntry = new BorderlessEntry { BindingContext = LoginViewModel };
                    profileNameEntry.Keyboard = Keyboard.Text;
                    profileNameEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
                    profileNameEntry.PlaceholderColor = Color.LightGray;
                    profileNameEntry.Placeholder = "Default Username";
                    // Shows the underline in the app's Primary color while the entry has focus and
                    // returns it to light gray when focus is lost.
                    profileNameEntry.FocusChanged += (object s, FocusChangedEventArgs e) =>
                    {
                        if (e.IsFocused)
                        {
                            Underline.BackgroundColor = SharelinkApp.GetColor("Primary");
                        }
                        else
                        {
                            Underline.BackgroundColor = Color.LightGray;
                        }
                    };
                    // Entry.Text binds two-way by default, so typing writes straight into the view
                    // model's Name property.
                    profileNameEntry.SetBinding(Entry.TextProperty, "Name");
                }
                return profileNameEntry;
            }
        }

        SharelinkLabel UsernameLabel
        {
            get
            {
                if (usernameLabel == null)
                {
                    usernameLabel = new SharelinkLabel
                    {
                        Text = "Edit Username",
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontSize = SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Small, NamedSize.Large)
                    };
                }
                return usernameLabel;
            }
        }
        /// <summary>
        /// Runs as async void, so callers cannot await it or observe its completion. It chooses the
        /// next main page from ELS server settings: ELSPinPage when ClientProperties.PlusDisplay is
        /// true, and DiscoveryPage2 otherwise, including when no settings can be fetched.
        /// </summary>
        async void Load_With_ELS_Features()
        {
            string host = string.Empty;
            var client = new App.Infrastructure.FirmwareSettingsHttpClient(10000);
            // Uses the saved ElsHostname when it is non-empty and falls back to a fixed default
            // hostname otherwise.
            if (string.IsNullOrEmpty(Data.Abstractions.Settings.Current.ElsHostname))
            {
                host = "LanterexSLProELS";
            }
            else
            {
                host = Data.Abstractions.Settings.Current.ElsHostname;
            }
            try
            {
                // The busy popup is stored on SharelinkApp.BusyPage, so the finally block can
                // remove that same instance after any return.
                SharelinkApp.BusyPage = new PopupBusyIndicatorPage(LoginViewModel as ViewModelBase, new ProgressBusyMessage
                {
                    Text = "Gathering data..."
                });

                await Infrastructure.Toolkit.Services.NavigationService.PushPopupAsync(SharelinkApp.BusyPage, true);

                // A null result sends control to the DNS fallback in the else branch instead of
                // choosing a page.
                var settings = await client.GetJsonSettings(host);

                if (settings != null)
                {
                    // if the host name is okay
                    if (settings.ElsServer?.ClientProperties?.PlusDisplay == true)
                    {
                        // if plus display for ELS (PIN Page)
                        SharelinkApp.DidLoadElsFeatures = true;
                        // DidLoadElsFeatures is set only on the PlusDisplay paths. The other
                        // branches leave the shared flag unchanged.
                        await Toolkit.Services.NavigationService.SetMainPage(Navigation, new Views.Controls.AppNavigationPage(new ELSPinPage()));
                    }
                    else
                    {
                        await Toolkit.Services.NavigationService.SetMainPage(Navigation, new Views.Controls.AppNavigationPage(new DiscoveryPage2()));
                    }
                    return;
                }
                else
                {
                    // CanResolveDns returns a pair: Item1 says whether resolution succeeded, and
                    // Item2 is the host to retry with. If the retry also returns null, control
                    // goes straight to DiscoveryPage2.
                    var resolve = await Locator.Current.ElsService.CanResolveDns();
                    if (resolve.Item1)
                    {
                        settings = await client.GetJsonSettings(resolve.Item2);
                        if (settings == null)
                        {
                            await Toolkit.Services.NavigationService.SetMainPage(Navigation, new Infrastructure.Views.Controls.AppNavigationPage(new DiscoveryPage2()));
                            return;
                        }
                        else if (settings.ElsServer?.ClientProperties?.PlusDisplay == true)
                        {
                            // if plus display for ELS (PIN Page)
                            SharelinkApp.DidLoadElsFeatures = true;
                            await Toolkit.Services.NavigationService.SetMainPage(Navigation, new Views.Controls.AppNavigationPage(new ELSPinPage()));
                            return;
                        }
                        else
                        {
                            await Toolkit.Services.NavigationService.SetMainPage(Navigation, new Views.Controls.AppNavigationPage(new DiscoveryPage2()));
                            return;
                        }
                    }
                    else
                    {
                        // go to device list 
                        await Toolkit.Services.NavigationService.SetMainPage(Navigation, new Views.Controls.AppNavigationPage(new DiscoveryPage2()));
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs on every exit from the try, whether by return or by exception, so the popup
                // is closed after the main page has been replaced.
                await Toolkit.Services.NavigationService.RemovePopupPageAsync(SharelinkApp.BusyPage, true);
            }
        }

        /// <summary>
        /// Built on first read and cached. It is a one-column grid whose rows hold the header
        /// label, the entry with its underline, and a nested grid with the BACK and DONE buttons.
        /// </summary>
        protected View View
        {
            get
            {
                if (view == null)
                {
                    var entryLayout = new StackLayout
                    {
                        Padding = new Thickness(0, 0, 0, 0),
                        Spacing = 0,
                        BackgroundColor = Color.White,
                        Children = {
                            ProfileNameEntry,
                            Underline
                        },
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };

                    var backBtn = new HyperlinkButton
                    {
                        TextColor = SharelinkApp.GetColor("Primary"),
                        Text = "BACK",
                        FontAttributes = FontAttributes.Bold,
                        Command = backCommand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        FontSize = SharelinkApp.Font.GetNamedSize(typeof(Button), NamedSize.Medium, NamedSize.Large),
                        WidthRequest = SharelinkApp.Size.GetSize<double>(115, 200),
                        HeightRequest = SharelinkApp.Size.GetSize<double>(45, 65)
                    };

                    var loginBtn = new Lanterex.Forms.Controls.ExtendedButton
                    {
                        TextColor = Color.White,
                        BorderWidth = 1,
                        CornerRadius = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        BindingContext = LoginViewModel,
                        ImageSource = null,
                        BackgroundGradient = SharelinkApp.GetBackground(),
                        Text = "DONE",
                        FontAttributes = FontAttributes.Bold,
                        FontSize = SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Medium, NamedSize.Large),
                        WidthRequest = SharelinkApp.Size.GetSize<double>(115, 200),
                        HeightRequest = SharelinkApp.Size.GetSize<double>(45, 65)
                    };
                    // DONE takes its Command from the view model's LoginCommand through this
                    // binding and also has a Clicked handler. Xamarin.Forms runs both on a tap.
                    loginBtn.SetBinding(Xamarin.Forms.Button.CommandProperty, "LoginCommand");
                    loginBtn.Clicked += async (s, e) =>
                    {
                        // The first-run flag is cleared before any network work, so it stays
                        // cleared even if the ELS lookup later fails.
                        Data.Abstractions.Settings.Current.FirstRun = false;
                        try
                        {
                            // The call is not awaited. Because the method is async void, it
                            // returns at its first await and this handler finishes while the
                            // lookup continues.
                            Load_With_ELS_Features();
                        }
                        catch (Exception)
                        {
                            await Toolkit.Services.NavigationService.SetMainPage(Navigation, new Views.Controls.AppNavigationPage(new DiscoveryPage2()));
                        }
                    };

                    // Two equal star columns split the width between the buttons. Both buttons sit
                    // in the second row, and the empty first auto row adds no height.
                    var buttonsGrid = new Grid
                    {
                        BackgroundColor = Color.Transparent,
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Padding = SharelinkApp.Size.GetSize<Thickness>(new List<Thickness> { new Thickness(0, 100, 0, 0), new Thickness(0, 100, 0, 0), new Thickness(0, 45, 0, 0), new Thickness(0, 45, 0, 0) }),
                        RowDefinitions = {
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto }
                        },
                        ColumnDefinitions = {
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = GridLength.Star }
                        }
                    };
                    buttonsGrid.Children.Add(backBtn, 0, 1);
                    buttonsGrid.Children.Add(loginBtn, 1, 1);

                    // RowSpacing 40 separates the label, the entry and the buttons. The star third
                    // row takes the remaining height, and the buttons grid sits at its top because
                    // of its Start vertical option.
                    var contentGrid = new Grid
                    {
                        RowSpacing = 40,
                        Padding = SharelinkApp.Size.GetSize<Thickness>(new List<Thickness> { new Thickness(85, 100, 85, 0), new Thickness(85, 100, 85, 0), new Thickness(28, 45, 28, 0), new Thickness(28, 45, 28, 0) }),
                        IsClippedToBounds = true,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        RowDefinitions = {
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Star }
                        },
                        ColumnDefinitions = {
                            new ColumnDefinition { Width = GridLength.Star }
                        }
                    };
                    contentGrid.Children.Add(UsernameLabel, 0, 0);
                    contentGrid.Children.Add(entryLayout, 0, 1);
                    contentGrid.Children.Add(buttonsGrid, 0, 2);

                    view = contentGrid;
                }
                return view;
            }
        }
    }
}
