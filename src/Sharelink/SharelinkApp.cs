/*
 * Sets up the application: it fills the shared resource dictionary with colours, spacing, font
 * sizes and a label style, starts the service locator, and then chooses the first screen. On first
 * run that screen is onboarding. Otherwise the app probes and connects to a saved default device,
 * or shows a loading page that reads a server's settings and routes to a PIN page or to device
 * discovery. Connect-service events open and close a modal login wizard and move to the media page
 * once a socket is up. Lifecycle overrides attach and detach a Wi-Fi watcher, and nested static
 * helpers size and build controls by idiom and platform.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Essentials;

using Newtonsoft.Json;

using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Lanterex.Platform.Abstractions.Utility;
using Lanterex.Platform.Utility;
using Lanterex.Platform.Messaging;

using Lanterex.Forms.Controls;

using Sharelink.App.Infrastructure;
using Sharelink.Plugin;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Messages;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.Toolkit.Helpers;
using Sharelink.Infrastructure.Views;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Infrastructure.Views.Onboarding;

using Platform = Lanterex.Platform.Abstractions.Platform;
using PresentationMode = Sharelink.Data.Abstractions.Enums.PresentationMode;

namespace Sharelink
{
    /// <summary>
    /// Shares static state across the process: BusyPage, ToastPage and DidLoadElsFeatures belong to
    /// the type rather than to one instance. The nested helper classes read the device idiom and
    /// platform when called, except the BusyIndicators and ViewCells fields, which are read once at
    /// type initialisation.
    /// </summary>
    public class SharelinkApp : Application
    {
        /// <summary>
        /// One wizard page is created per app instance and reused for every login prompt.
        /// ConnectWizardVM_DialogChangeRequest pushes this same instance modally, so Initialize
        /// builds its views before it hooks the event that can show it.
        /// </summary>
        AuthenticateWizardPage AuthWizard { get; } = new AuthenticateWizardPage();

        public static PopupBusyIndicatorPage BusyPage;
        /// <summary>
        /// Holds the most recent offline toast, so the next Wi-Fi loss can remove it before pushing
        /// a new one. This handler therefore keeps at most one of its toasts on screen.
        /// </summary>
        private static PopupToastPage2 ToastPage;

        /// <summary>
        /// The order of these calls matters. Resources must exist before Initialize, because pages
        /// it creates, such as DummyPage, read colours through GetColor. The terminate-message
        /// subscription is registered before any page is shown.
        /// </summary>
        public SharelinkApp()
        {
            SubscribeToBackgroundMessages();

            InitializeResources();

            Initialize();
        }

        /// <summary>
        /// Set to true by LoadingPage only when the server settings report PlusDisplay as true.
        /// Nothing in this class sets it back to false.
        /// </summary>
        public static bool DidLoadElsFeatures { get; set; }
        
        /// <summary>
        /// Looks up a resource by key and unboxes it as a Color. A missing key throws. A key
        /// holding a non-Color value, such as the double padding entries, throws an
        /// InvalidCastException.
        /// </summary>
        public static Color GetColor(string name)
        {
            return (Color) Application.Current.Resources[name];
        }

        /// <summary>
        /// Builds a new GradientBackground on each call from two three-stop gradients, passed to
        /// GradientBackground.Create in the order shown. Callers therefore receive independent
        /// objects.
        /// </summary>
        public static GradientBackground GetBackground()
        {
            var green = Gradient.Create(Xamarin.Forms.Color.FromHex("#3381D6"),
                                        Xamarin.Forms.Color.FromHex("#0062CC"),
                                        Xamarin.Forms.Color.FromHex("#0058B8"));
            var red = Gradient.Create(Xamarin.Forms.Color.FromHex("#0058B8"),
                                      Xamarin.Forms.Color.FromHex("#004A99"),
                                      Xamarin.Forms.Color.FromHex("#0058B8"));

            return GradientBackground.Create(green, red);
        }

        void InitializeResources()
        {
            // Replaces any existing dictionary and then adds each key once. ResourceDictionary.Add
            // throws on a repeated key, so a new entry needs a name not already used below.
            Resources = new ResourceDictionary();

            Resources.Add("Primary", Xamarin.Forms.Color.FromHex("#0062CC"));
            Resources.Add("PrimaryDark", Xamarin.Forms.Color.FromHex("#003166"));
            Resources.Add("PrimaryDarkNavigationHeader", Xamarin.Forms.Color.FromHex("#004A99"));
            Resources.Add("PrimaryText", Xamarin.Forms.Color.FromHex("#FF547FAF"));
            Resources.Add("LightPrimary", Xamarin.Forms.Color.FromHex("#418DDB"));
            Resources.Add("LightPrimaryText", Xamarin.Forms.Color.FromHex("#FF88A5C6"));
            Resources.Add("PrimaryDarkTranslucent", Xamarin.Forms.Color.FromHex("#E00062CC"));

            Resources.Add("NormalButtonStartColor", Xamarin.Forms.Color.FromHex("#3381D6"));
            Resources.Add("NormalButtonEndColor", Xamarin.Forms.Color.FromHex("#0062CC"));
            Resources.Add("PressedButtonStartColor", Xamarin.Forms.Color.FromHex("#0058B8"));
            Resources.Add("BadgeBackgroundColor", Xamarin.Forms.Color.FromHex("#3381D6"));

            Resources.Add("PressedButtonEndColor", Xamarin.Forms.Color.FromHex("#80418DDB"));
            Resources.Add("ButtonBorder", Xamarin.Forms.Color.FromHex("#0058B8"));

            Resources.Add("Accent", Xamarin.Forms.Color.FromHex("#0075D3"));
            Resources.Add("Red", Xamarin.Forms.Color.FromHex("FF0000"));
            Resources.Add("Orange", Xamarin.Forms.Color.FromHex("#FF8F01"));

            Resources.Add("White", Xamarin.Forms.Color.FromHex("#FFFFFF"));
            Resources.Add("NavigationText", Xamarin.Forms.Color.FromHex("#FFFFFF"));

            Resources.Add("LabelSectionText", Xamarin.Forms.Color.FromHex("#6D6D72"));
            Resources.Add("ListSeparator", Xamarin.Forms.Color.FromHex("#C4C8CB"));
            Resources.Add("TabsSeparator", Xamarin.Forms.Color.FromHex("#EBF1FA"));
            Resources.Add("PopupPageBackgroud", Xamarin.Forms.Color.FromHex("#C0343C41"));

            Resources.Add("MediaTabsBackgroundColor", Xamarin.Forms.Color.FromHex("#FF1F282E"));
            
            // Platform checks in this method run once at startup, so the chosen value is fixed for
            // the life of the process. iOS gets the first value and every other platform gets the
            // second.
            Resources.Add("Divider", CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS
                            ? Xamarin.Forms.Color.FromHex("#C8C7CC")
                            : Xamarin.Forms.Color.FromHex("#ECECEC"));

            Resources.Add("HighlightBoxBorder", Xamarin.Forms.Color.FromHex("#60FFFF00"));

            #region Spacing

            // Padding and spacing entries are stored as boxed doubles in device-independent units;
            // for example, StandardPadding is 16.0.
            Resources.Add("SmallPadding", 4.0);
            Resources.Add("MediumPadding", 8.0);
            Resources.Add("StandardPadding", 16.0);

            Resources.Add("SmallSpacing", 4.0);
            Resources.Add("MediumSpacing", 8.0);
            Resources.Add("StandardSpacing", 16.0);
            
            // CardPadding is a Thickness, not a double. iOS gets only a bottom inset of 16. Other
            // platforms use the two-argument constructor, which gives 8 on the left and right and
            // 16 on the top and bottom.
            Resources.Add("CardPadding", CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS
                            ? new Thickness(0.0, 0.0, 0.0, 16.0)
                            : new Thickness(8.0, 16.0));

            // CardSpacing is stored as a boxed int, 0 on iOS and 16 elsewhere, unlike the double
            // spacing entries above.
            Resources.Add("CardSpacing", CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS
                            ? 0
                            : 16);
            #endregion

            #region StyleSheets
            // The first two sizes are identical on both platforms. Only LabelSectionFontSize
            // differs: 13.0 on iOS and 18.0 elsewhere.
            Resources.Add("EvolveListItemTextStyleSize", (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? 16.0 : 16.0));
            Resources.Add("EvolveListItemDetailTextStyleSize", (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? 13.0 : 13.0));
            Resources.Add("LabelSectionFontSize", (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? 13.0 : 18.0));

            Resources.Add("SectionLabelFontFamily", "sans-serif-light");

            // The setters read the dictionary while the style is being built, so
            // EvolveListItemDetailTextStyleSize, LabelSectionText and SectionLabelFontFamily must
            // be added above this point. The style keeps the values read here, so replacing those
            // keys later does not change it.
            var sectionLabel = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter {Property = Label.FontSizeProperty,
                        Value = Resources["EvolveListItemDetailTextStyleSize"]},

                    new Setter {Property = Label.TextColorProperty,
                        Value = Resources["LabelSectionText"]},

                    new Setter {Property = Label.FontFamilyProperty,
                        Value = Resources["SectionLabelFontFamily"]}
                }
            };
            Resources.Add("SectionLabelTextStyle", sectionLabel);
            #endregion
        }

        /// <summary>
        /// Runs as async void from the constructor, so the constructor returns at the first await
        /// while page setup continues afterwards. The flow is: initialise the locator, build the
        /// wizard, hook the connect-service events, and then choose MainPage from the first-run
        /// flag and the saved default device.
        /// </summary>
        async void Initialize()
        {
            // The locator must be initialised before anything below reads ConnectDeviceService,
            // Discovery or Settings-driven services.
            Locator.Current.Init();

            AuthWizard.InitViews();

            // Subscribed before any connect attempt, so the login dialog and the post-connect
            // navigation also work for the automatic reconnect further down.
            Locator.Current.ConnectDeviceService.ConnectWizardVM.DialogChangeRequest += ConnectWizardVM_DialogChangeRequest;
            Locator.Current.ConnectDeviceService.SuccessfullyConnected += ConnectDeviceService_SuccessfullyConnected;

            // First run skips device restore entirely and only shows onboarding.
            if (Settings.Current.FirstRun)
            {
                var onboardingPage = new OnboardingPage();
                MainPage = new AppNavigationPage(onboardingPage);
            }
            else
            {
                Locator.Current.Discovery.LoadSettings();

                IDiscoveredDeviceViewModel defaultDevice = null;
                INavigation mainNavigation = null;

				// The default device and the remember-me history are stored in settings as JSON
				// strings. After the device is parsed, its Credentials are overwritten from the
				// history entry whose MAC address matches through FindMatch, when such an entry
				// exists. If the device parses but the history parse throws, defaultDevice stays
				// set without those credentials. If the device parse throws, defaultDevice stays
				// null and the loading-page path below runs.
				if (!string.IsNullOrEmpty(Settings.Current.DefaultDevice))
				{
					try
					{
						defaultDevice = JsonConvert.DeserializeObject<DiscoveredDeviceViewModel>(Settings.Current.DefaultDevice);
						if (!string.IsNullOrEmpty(Settings.Current.RememberMeHistory))
						{
							var findRemember = JsonConvert
                                .DeserializeObject<System.Collections.Generic.List<DiscoveredDeviceViewModel>>(Settings.Current.RememberMeHistory).FindMatch(defaultDevice.Model.MacAddress);
							if (findRemember != null)
							{
								defaultDevice.Credentials = findRemember.Credentials;
							}
						}
					}
					catch (Exception e)
					{
						Sharelink.Plugin.Utility.CrossUtility.Current.DebugLogger.Error(e);
					}
				}

                DiscoveryPage2 devicePage = null;

                // With a saved device, a spinner page holds the screen while the device's firmware
                // settings are fetched and a connect is attempted. On success,
                // SuccessfullyConnected replaces the page; on failure, discovery is shown.
                if (defaultDevice != null)
                {

                    var connected = false;

                    var p = new DummyPage();
                    MainPage = new AppNavigationPage(p);
                    // Captured from the spinner's navigation page so the failure branch can insert
                    // a page beneath the spinner and pop back to the root.
                    mainNavigation = MainPage.Navigation;

                    //Check if device can be connected to
                    string ipAddress = defaultDevice.Model.IPAddress;
                    string hostname = defaultDevice.Model.HostName;

                    // use either ipaddres or hostname
                    string h = (defaultDevice.ConnectProperty == ConnectProperty.Hostname) ? hostname : ipAddress;

                    // The address comes from ConnectProperty: Hostname selects the stored host
                    // name, and any other value selects the stored IP address. 7000 is the
                    // client's timeout argument, the same parameter LoadingPage sets to 10000 by
                    // name.
                    FirmwareSettings fw = await (new FirmwareSettingsHttpClient(7000)).GetJsonSettings(h);

                    // check if device is in expo mode
                    if(IsPresentationLockOut(fw))
                    {
                        // A locked device is never connected to. connected stays false, so after
                        // the message box the code below falls through to the discovery page.
                        Sharelink.Plugin.Utility.CrossUtility.Current.ShowMessageBox("Device Unavailable", "We are unable to connect to this device while it is locked in Expo Mode. Contact an administrator to disable this feature.", "", "");
                    }
                    else
                    {

                        connected = await Locator.Current.ConnectDeviceService.Connect(ConnectWizardViewType.DEFAULT, defaultDevice);
                    }

                    if (!connected)
                    {
                        // Discovery settings are reloaded before the discovery page is built for
                        // the failure case.
                        Locator.Current.Discovery.LoadSettings();

                        devicePage = new DiscoveryPage2();

                        // On iOS the discovery page is inserted under the spinner, and
                        // PopToRootAsync then removes the spinner, leaving discovery as the root.
                        // On other platforms MainPage is replaced with a new navigation page, and
                        // the pop is still issued on the navigation captured earlier.
                        if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
                        {
                            mainNavigation.InsertPageBefore(devicePage, p);
                        }
                        else
                        {
                            MainPage = new AppNavigationPage(devicePage);
                        }

                        await mainNavigation.PopToRootAsync();
                    }
                }
                else
                {
                    // With no saved device, LoadingPage takes over and picks the first real page
                    // when it appears. If building it throws, discovery is shown directly.
                    Locator.Current.Discovery.LoadSettings();

                    try
                    {
                        var loadingPage = new LoadingPage();
                        MainPage = new AppNavigationPage(loadingPage);
                        await MainPage.Navigation.PopToRootAsync();
                    }
                    catch (Exception)
                    {
                        devicePage = new DiscoveryPage2();
                        MainPage = new AppNavigationPage(devicePage);
                        await MainPage.Navigation.PopToRootAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Asks the version service whether an upgrade exists and opens the store listing only if
        /// the user picks the Ok button. Nothing happens while MainPage is null, and any exception
        /// is discarded.
        /// </summary>
        async void CheckForNewAppVersion()
        {
            try
            {
                if (Application.Current.MainPage != null)
                {
                    //1. Check for package info
                    var IsUpgradeAvailable = await CrossUtility.Current.Version.IsUpgradeAvailable();
                    if (IsUpgradeAvailable)
                    {
                        var userClickAction = await CrossUtility.Current.ShowMessageBox("Get the Latest", "A new version of ShareLink Pro is available for you!", "Update", "No Thanks");
                        if (userClickAction == MessageResult.Ok)
                        {
                            await CrossUtility.Current.Version.OpenAppInStore();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// Returns true only when the device reports a standby screen whose mode equals
		/// PresentationMode.Continuous, compared case-insensitively. A missing settings object or
		/// standby section counts as not locked out, so unreachable devices fall through to the
		/// normal connect path.
		/// </summary>
		bool IsPresentationLockOut(FirmwareSettings fwSettings)
		{
			if (fwSettings != null && fwSettings.StandbyScreen != null)
			{
				// String.Compare with ignoreCase true returns 0 for any casing of the enum name. A
				// null Mode compares as less than the name, so it yields false.
				return String.Compare(fwSettings.StandbyScreen.Mode,
									  PresentationMode.Continuous.ToString(), true) == 0;
			}
			return false;
		}

        /// <summary>
        /// Raised by the connect service with the connected device. The session is initialised from
        /// its socket first, on the calling thread, and only then is navigation posted to the main
        /// thread.
        /// </summary>
        void ConnectDeviceService_SuccessfullyConnected(object sender, IDiscoveredDeviceViewModel e)
        {
            // start the server
            Locator.Current.SessionParent.Initialize(e.Socket);

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Pops one modal page, such as the login wizard pushed by
                // ConnectWizardVM_DialogChangeRequest, before replacing the main page with this
                // device's media options page.
                if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync(true);
                }

                await NavigationService.SetMainPage(Application.Current.MainPage.Navigation, new AppNavigationPage(new MediaOptionPage(e)), true, true);
            });
        }

        /// <summary>
        /// Open pushes the shared AuthWizard modally, and any other value is treated as a close.
        /// Both branches post their work to the main thread, so the UI changes happen there
        /// whatever thread raises the event.
        /// </summary>
        void ConnectWizardVM_DialogChangeRequest(object sender, DialogChangeType e)
        {
            if (e == DialogChangeType.Open)
            {
                // show login dialog
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Awaiting a one-millisecond delay lets the current main-thread work finish
                    // before the modal push starts.
                    await Task.Delay(1);
                    await NavigationService.PushModalAsync(AuthWizard);
                });
            }
            else
            {
                // close login dialog
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The sender must be an IConnectWizardViewModel. Any other sender makes the
                    // close request do nothing.
                    var wiz = sender as IConnectWizardViewModel;
                    if (wiz != null)
                    {
                        // if view is still modal stack and device is not yet connected, make sure you close the modal stack
                        if (!wiz.Device.IsConnected && Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                        {
                            await Application.Current.MainPage.Navigation.PopModalAsync(true);
                        }
                    }
                });
            }
        }

		/// <summary>
		/// Only iOS registers for the terminate message. When the message arrives, the app switches
		/// to a new discovery page unless discovery is already current. It does nothing when
		/// MainPage is not an AppNavigationPage.
		/// </summary>
		void SubscribeToBackgroundMessages()
		{
			if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
			{
				CrossMessaging.Current.Register<AppTerminatedMessage>(this, "AppWillTerminateMessage", (x) =>
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						var navigationPage = MainPage as AppNavigationPage;

						if(navigationPage == null)
						{
							return;
						}

						if (!(navigationPage.CurrentPage is DiscoveryPage2))
						{
							Console.WriteLine("'NAVGIATE TO NEW PAGE");
							MainPage = new AppNavigationPage(new DiscoveryPage2());
							await MainPage.Navigation.PopToRootAsync();
						}
						else
						{
							Console.WriteLine("'NOTHING TO DO");
						}
					});
				}, false);
			}
		}

        /// <summary>
        /// The connectivity handler is attached here and in OnResume, and each attach is matched by
        /// the detach in OnSleep, so the handler is registered only once at a time.
        /// </summary>
        protected override void OnStart()
        {
            Sharelink.Plugin.Utility.CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, "SharelinkApp.OnStart()");

            Xamarin.Essentials.Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        protected override void OnSleep()
        {
            try
            {
                // Detached first, so Wi-Fi changes are not handled while the app is asleep.
                Xamarin.Essentials.Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;

                Sharelink.Plugin.Utility.CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, "SharelinkApp.OnSleep()");
                var navigationPage = MainPage as AppNavigationPage;
                if (navigationPage == null)
                {
                    return;
                }

                // Discovery is saved and stopped only while its page is current; other pages leave
                // it untouched. Exceptions are discarded, so an error here does not propagate out
                // of OnSleep.
                if (navigationPage.CurrentPage is DiscoveryPage2)
                {
                    Locator.Current.Discovery.SaveSettings();
                    Locator.Current.Discovery.StopCommand.Execute(null); // MAKE SURE TO STOP
                }
            }
            catch (Exception)
            {
            }
        }

        protected override void OnResume()
        {
            try
            {
                Sharelink.Plugin.Utility.CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, "SharelinkApp.OnResume()");

                Xamarin.Essentials.Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

                var navigationPage = MainPage as AppNavigationPage;
                if (navigationPage == null)
                {
                    return;
                }
                // Restarts discovery only when the discovery page is current, mirroring the stop
                // in OnSleep.
                if (navigationPage.CurrentPage is DiscoveryPage2)
                {
                    Locator.Current.Discovery.StartCommand.Execute(null);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Any profile set without WiFi counts as offline, even when a cellular connection is
        /// present. In that case discovery stops if its page is showing, and a new offline toast
        /// replaces the previous one. When WiFi is among the profiles, the discovery service is
        /// started whatever page is showing.
        /// </summary>
        async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if(!e.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
            {
                //Stop Device Discovery
                var navigationPage = MainPage as AppNavigationPage;
                if(navigationPage == null)
                {
                    return;
                }

                if (navigationPage.CurrentPage is DiscoveryPage2)
                {
                    Locator.Current.Discovery.StopCommand.Execute(null); // MAKE SURE TO STOP
                }

                // Show Pop-up Alert
                if (ToastPage != null)
                {
                    await NavigationService.RemovePopupPageAsync(ToastPage);
                }

                // Four offset values for the toast, passed positionally to PopupToastPage2.
                var offsets = new Tuple<double, double, double, double>(110.0, 110.0, 100.0, 100.0);
                ToastPage = new PopupToastPage2("It looks like you're not connected to Wi-Fi. Please check your network connection.", "OFFLINE", false, offsets);
                await NavigationService.PushPopupAsync(ToastPage);
            }
            else
            {
                // Start up Device Discovery
                await Locator.Current.DiscoveryService.StartAsync();
            }
        }

        /// <summary>
        /// A full-screen spinner with no navigation bar or back button, used as a placeholder while
        /// the first real page is decided. Its background comes from GetColor, so resources must
        /// already be loaded when it is built.
        /// </summary>
        private class DummyPage : ContentPage
        {
            public DummyPage()
            {
                NavigationPage.SetHasBackButton(this, false);
                NavigationPage.SetHasNavigationBar(this, false);
                BackgroundColor = GetColor("PrimaryDark");

                var dummyGrid = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Children =
                    {
                        new ActivityIndicator
                        {
                            Color = Color.White, // white spinning wheel
                            BackgroundColor = Color.Transparent,
                            IsEnabled = true,
                            IsVisible = true,
                            IsRunning = true
                        }
                    }
                };

                Content = dummyGrid;
            }
        }

        private class LoadingPage : DummyPage
        {
            /// <summary>
            /// Page selection runs every time this page appears, and each run ends by replacing the
            /// main page.
            /// </summary>
            protected override void OnAppearing()
            {
                base.OnAppearing();

                Load_With_ELS_Features();
            }

            async void Load_Without_ELS_Features()
            {
                await NavigationService.SetMainPage(Navigation, new AppNavigationPage(new DiscoveryPage2()), true, true);
            }

            /// <summary>
            /// Fetches server settings from the configured ElsHostname, or from a fixed default
            /// host when that setting is empty. A non-null result chooses ELSPinPage when
            /// PlusDisplay is true and DiscoveryPage2 otherwise. A null result falls back to the
            /// service's DNS check. When that check reports success, its second item is used as the
            /// host for one more fetch, which is judged the same way. Every other outcome shows
            /// discovery.
            /// </summary>
            async void Load_With_ELS_Features()
            {
                string hostname = string.Empty;

                FirmwareSettingsHttpClient fw = new FirmwareSettingsHttpClient(client_TIMEOUT: 10000);

                if (String.IsNullOrEmpty(Sharelink.Data.Abstractions.Settings.Current.ElsHostname))
                {
                    hostname = "presentation-server.example";
                }
                else
                {
                    hostname = Sharelink.Data.Abstractions.Settings.Current.ElsHostname;
                }

                var result = await fw.GetJsonSettings(hostname);
                if (result != null)
                {
                    // The null-conditional chain yields null when any section is missing, and null
                    // == true is false. Missing sections therefore lead to discovery rather than
                    // an exception.
                    if(result.ElsServer?.ClientProperties?.PlusDisplay == true)
                    {
                        // Set only on this path and on its counterpart in the DNS fallback below.
                        DidLoadElsFeatures = true;
                        await NavigationService.SetMainPage(Navigation, new AppNavigationPage(new ELSPinPage()), true, true);
                    }
                    else
                    {
                        await NavigationService.SetMainPage(Navigation, new AppNavigationPage(new DiscoveryPage2()), true, true);
                    }
                }
                else
                {
                    var canResolve = await Sharelink.Infrastructure.ViewModels.Locator.Current.ElsService.CanResolveDns();
                    if (canResolve.Item1)
                    {
						result = await fw.GetJsonSettings(canResolve.Item2);
						if (result != null)
						{
							if (result.ElsServer?.ClientProperties?.PlusDisplay == true)
							{
								DidLoadElsFeatures = true;
								await NavigationService.SetMainPage(Navigation, new AppNavigationPage(new ELSPinPage()), true, true);
							}
							else
							{
								await NavigationService.SetMainPage(Navigation, new AppNavigationPage(new DiscoveryPage2()), true, true);
							}
						}
                        else
                        {
                            await NavigationService.SetMainPage(Navigation, new AppNavigationPage(new DiscoveryPage2()), true, true);
                        }
                    }
                    else
                    {
                        await NavigationService.SetMainPage(Navigation, new AppNavigationPage(new DiscoveryPage2()), true, true);
                    }
                }
            }
        }

        #region Reusable Elements

        /// <summary>
        /// Shared label factories. Each overload passes FontAttributes both to the constructor and
        /// to the property, and binds Text only when the binding path is non-empty.
        /// </summary>
        public static class Labels
        {
            static readonly System.Collections.Generic.Dictionary<string, string> Values = new System.Collections.Generic.Dictionary<string, string>
            {
                { "EditProfile", "Edit Profile" },
                { "Username", "Username" },
                { "LoginSettings", "Login Settings" },
            };

            /// <summary>
            /// The display text of a label key.
            /// </summary>
            public static string GetValue(string key)
            {
                return Values[key];
            }

            /// <summary>
            /// Without a sizes list the default is Small, Small, Micro, Micro, so through
            /// Font.GetNamedSize tablets get Small and phones get Micro. A supplied list is read at
            /// index 0 to 3 depending on the device, in the order iOS tablet, Android tablet, iOS
            /// phone, Android phone.
            /// </summary>
            public static SharelinkLabel GetLabel(string binding, Color textColor = default(Color), FontAttributes attributes = FontAttributes.None,
                                                                 System.Collections.Generic.List<NamedSize> sizes = null)
            {
                if (sizes == null)
                {
                    sizes = new System.Collections.Generic.List<NamedSize>
                    {
                        NamedSize.Small,
                        NamedSize.Small,
                        NamedSize.Micro,
                        NamedSize.Micro
                    };
                }

                var lbl = new SharelinkLabel(attributes)
                {
                    TextColor = textColor,
                    FontAttributes = attributes,

                    FontSize = SharelinkApp.Font.GetNamedSize(typeof(Label), sizes)
                };

                if (!string.IsNullOrEmpty(binding))
                {
                    lbl.SetBinding(Label.TextProperty, binding);
                }

                return lbl;
            }

            /// <summary>
            /// Uses one NamedSize on every device, resolved by Device.GetNamedSize for Label.
            /// </summary>
            public static SharelinkLabel GetLabel(string binding, Color textColor, FontAttributes attributes,
                                                                 NamedSize size)
            {
                var lbl = new SharelinkLabel(attributes)
                {
                    TextColor = textColor,
                    FontAttributes = attributes,

                    FontSize = Device.GetNamedSize(size, typeof(Label))
                };
                if (!string.IsNullOrEmpty(binding))
                {
                    lbl.SetBinding(Label.TextProperty, binding);
                }

                return lbl;
            }

            /// <summary>
            /// The binding context is applied only when a binding path is given and the context is
            /// non-null. Otherwise the label inherits its context from its parent.
            /// </summary>
            public static SharelinkLabel GetLabel(string binding, Color textColor, FontAttributes attributes, double fontSize, object bindingContext = null)
            {
                var lbl = new SharelinkLabel(attributes)
                {
                    TextColor = textColor,
                    FontAttributes = attributes,

                    FontSize = fontSize
                };

                if (!string.IsNullOrEmpty(binding))
                {
                    if (bindingContext != null)
                    {
                        lbl.BindingContext = bindingContext;
                    }
                    lbl.SetBinding(Label.TextProperty, binding);
                }

                return lbl;
            }

            /// <summary>
            /// Unlike the overload above, this one sets the data context even when the binding path
            /// is empty or the context is null.
            /// </summary>
            public static SharelinkLabel GetLabel(string binding, object dataContext, Color textColor,
                                                 FontAttributes attributes, double fontSize)
            {
                var lbl = new SharelinkLabel(attributes)
                {
                    BindingContext = dataContext,
                    TextColor = textColor,
                    FontAttributes = attributes,

                    FontSize = fontSize
                };

                if (!string.IsNullOrEmpty(binding))
                {
                    lbl.SetBinding(Label.TextProperty, binding);
                }

                return lbl;
            }
        }

        public static class Images
        {
            /// <summary>
            /// The tuple holds the tablet size first and the phone size second. The default (20,
            /// 16) gives 20 by 20 on tablets and 16 by 16 on every other idiom. Width and height
            /// use the same value, and both platform branches return the same item. A non-empty
            /// binding path is used in preference to the source; otherwise Source is set from the
            /// source string.
            /// </summary>
            public static Image GetImage(string sourcePropertyBinding,
                                         Tuple<int, int> t = null,
                                         string source = "",
                                         object bindingContext = null)
            {
                if (t == null)
                {
                    t = new Tuple<int, int>(20, 16);
                }

                Image img = new Image
                {
                    WidthRequest = new Func<int>(() =>
                {
                    if (Device.Idiom != TargetIdiom.Tablet)
                        return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android ? t.Item2 : t.Item2;
                    else // if (Device.Idiom == TargetIdiom.Tablet)
                        return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android ? t.Item1 : t.Item1;
                }).Invoke(),
                    HeightRequest = new Func<int>(() =>
                {
                    if (Device.Idiom != TargetIdiom.Tablet)
                        return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android ? t.Item2 : t.Item2;
                    else // if (Device.Idiom == TargetIdiom.Tablet)
                        return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android ? t.Item1 : t.Item1;
                }).Invoke(),

                    Aspect = Aspect.AspectFit
                };

                if (!string.IsNullOrEmpty(sourcePropertyBinding))
                {
                    img.SetBinding(Image.SourceProperty, sourcePropertyBinding);
                }
                else
                {
                    img.Source = source;
                }


                return img;
            }

            /// <summary>
            /// Follows the same sizing rule as GetImage: Item1 for tablets, Item2 for other idioms,
            /// and a default of 20 and 16.
            /// </summary>
            public static NoFlickerImageView GetNoFlickerImage(string binding,
                                         Tuple<int, int> t = null,
                                         string source = "")
            {
                if (t == null)
                {
                    t = new Tuple<int, int>(20, 16);
                }

                NoFlickerImageView img = new NoFlickerImageView
                {
                    WidthRequest = new Func<int>(() =>
                    {
                        if (Device.Idiom != TargetIdiom.Tablet)
                            return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android ? t.Item2 : t.Item2;
                        else // if (Device.Idiom == TargetIdiom.Tablet)
                            return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android ? t.Item1 : t.Item1;
                    }).Invoke(),
                    HeightRequest = new Func<int>(() =>
                    {
                        if (Device.Idiom != TargetIdiom.Tablet)
                            return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android ? t.Item2 : t.Item2;
                        else // if (Device.Idiom == TargetIdiom.Tablet)
                            return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android ? t.Item1 : t.Item1;
                    }).Invoke(),

                    Aspect = Aspect.AspectFit
                };

                if (!string.IsNullOrEmpty(binding))
                {
                    img.SetBinding(Image.SourceProperty, binding);
                }
                else
                {
                    img.Source = source;
                }

                return img;
            }
        }

        /// <summary>
        /// Each value is computed once when the class is first used, not on each read. DefaultWidth
        /// and DefaultHeight are 50 only on iOS tablets and 45 everywhere else. SmallWidth and
        /// SmallHeight are 24 on iOS and 20 on other platforms, whatever the idiom.
        /// </summary>
        public static class BusyIndicators
        {
            public static int DefaultWidth = new Func<int>(() =>
            {
                if(Device.Idiom != TargetIdiom.Tablet)
                    return Device.RuntimePlatform == Device.Android ? 45 : 45;
                else // if (Device.Idiom == TargetIdiom.Tablet)
                    return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? 50 : 45;
            }).Invoke();

            public static int DefaultHeight = new Func<int>(() =>
            {
                if (Device.Idiom != TargetIdiom.Tablet)
                    return Device.RuntimePlatform == Device.Android ? 45 : 45;
                else // if (Device.Idiom == TargetIdiom.Tablet)
                    return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? 50 : 45;
            }).Invoke();

            public static int SmallWidth = new Func<int>(() =>
            {
                if(Device.Idiom == TargetIdiom.Phone)
                    return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? 24 : 20;
                else // if (Device.Idiom == TargetIdiom.Tablet)
                    return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? 24 : 20;
            }).Invoke();

            public static int SmallHeight = new Func<int>(() =>
            {
                if (Device.Idiom == TargetIdiom.Phone)
                    return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? 24 : 20;
                else // if (Device.Idiom == TargetIdiom.Tablet)
                    return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? 24 : 20;
            }).Invoke();
        }

        public static class ImageButtons
        {
            /// <summary>
            /// Image is first set from source in the initializer and then replaced by a binding
            /// when sourcePropertyBinding is non-empty. Command is bound only when
            /// commandPropertyBinding is non-empty. Sizes follow the GetImage rule: Item1 for
            /// tablets and Item2 otherwise, with a default of 20 and 16.
            /// </summary>
            public static SharelinkImageButton GetImageButton(string sourcePropertyBinding,string commandPropertyBinding,
                                                              Tuple<int, int> t = null,
                                                              string source = "",
                                                              object bindingContext = null)
            {
                if (t == null)
                {
                    t = new Tuple<int, int>(20, 16);
                }

                var imgBtn = new SharelinkImageButton("")
                {
                    WidthRequest = new Func<int>(() =>
                    {
                        if (Device.Idiom != TargetIdiom.Tablet)
                            return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android ? t.Item2 : t.Item2;
                        else // if (Device.Idiom == TargetIdiom.Tablet)
                            return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android ? t.Item1 : t.Item1;
                    }).Invoke(),
                    HeightRequest = new Func<int>(() =>
                    {
                        if (Device.Idiom != TargetIdiom.Tablet)
                            return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android ? t.Item2 : t.Item2;
                        else // if (Device.Idiom == TargetIdiom.Tablet)
                            return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android ? t.Item1 : t.Item1;
                    }).Invoke(),

                    Image = source
                };

                if (!string.IsNullOrEmpty(sourcePropertyBinding))
                {
                    imgBtn.SetBinding(Button.ImageProperty, sourcePropertyBinding);
                }
                else
                {
                    imgBtn.Image = source;
                }

                if (!string.IsNullOrEmpty(commandPropertyBinding))
                {
                    imgBtn.SetBinding(Button.CommandProperty, commandPropertyBinding);
                }

                return imgBtn;
            }
        }

        /// <summary>
        /// Both values are fixed at first use: DefaultHeight is 85 and DebugHeight is 100 on every
        /// idiom and platform.
        /// </summary>
        public static class ViewCells
        {
            public static int DefaultHeight = new Func<int>(() =>
            {
                if (Device.Idiom == TargetIdiom.Phone)
                    return Device.RuntimePlatform == Device.Android ? 85 : 85;
                else // if (Device.Idiom == TargetIdiom.Tablet)
                    return Device.RuntimePlatform == Device.Android ? 85 : 85;
            }).Invoke();

            public static int DebugHeight = new Func<int>(() =>
            {
                if (Device.Idiom == TargetIdiom.Phone)
                    return Device.RuntimePlatform == Device.Android ? 100 : 100;
                else // if (Device.Idiom == TargetIdiom.Tablet)
                    return Device.RuntimePlatform == Device.Android ? 100 : 100;
            }).Invoke();
        }

        public static class FormElements
        {
            /// <summary>
            /// Walks up from e's parent, not from e itself, and returns the nearest ancestor that
            /// is a VisualElement, or null when the chain ends first. A null e throws on the first
            /// property access.
            /// </summary>
            public static VisualElement FindParentVisualElement(Element e)
            {
                var parent = e.Parent;
                while (parent != null)
                {
                    if (parent is VisualElement)
                    {
                        break;
                    }
                    parent = parent.Parent;
                }
                return parent as VisualElement;
            }
        }

        public static class Font
        {
            public static class Family
            {
                public const string OpenSansRegular = "OpenSans-Regular";
                public const string OpenSansSemiBold = "OpenSans-SemiBold";
                public const string OpenSansItalic = "OpenSans-Italic";
            }

            /// <summary>
            /// The index order is 0 iOS tablet, 1 Android tablet, 2 iOS phone and 3 Android phone,
            /// where Android means any non-iOS platform and phone means any non-tablet idiom. For
            /// example, given Small, Medium, Micro, Large, an Android phone gets Large.
            /// </summary>
            public static double GetNamedSize(Type t, System.Collections.Generic.IList<NamedSize> sizes)
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                    return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS
                                                       ?  Device.GetNamedSize(sizes[0], t) // a default label size for iOS tablets
                                                       :  Device.GetNamedSize(sizes[1], t); // a default label size for Android tablets
                else
                    return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS
                                                       ? Device.GetNamedSize(sizes[2], t) // a default label size for iOS phone
                                                       : Device.GetNamedSize(sizes[3], t); // a default label size for Android phone
            }

            /// <summary>
            /// The four sizes in GetNamedSize(Type, IList) order.
            /// </summary>
            public static double GetNamedSize(Type t, NamedSize iOSTablet, NamedSize androidTablet, NamedSize iOSPhone, NamedSize androidPhone)
            {
                return GetNamedSize(t, new System.Collections.Generic.List<NamedSize> { iOSTablet, androidTablet, iOSPhone, androidPhone });
            }

            /// <summary>
            /// Any idiom other than Tablet, such as desktop or TV, takes the phone size.
            /// </summary>
            public static double GetNamedSize(Type t, NamedSize phone, NamedSize tablet)
            {
                if (Device.Idiom != TargetIdiom.Tablet)
                    return Device.GetNamedSize(phone, t);
                else // if (Device.Idiom == TargetIdiom.Tablet)
                    return Device.GetNamedSize(tablet, t);
            }

            /// <summary>
            /// Rejects null lists, empty lists and lists with more entries than there are
            /// TargetIdiom names.
            /// </summary>
            static void Validate(System.Collections.Generic.IList<double> sizes)
            {
                if (sizes == null)
                {
                    throw new ArgumentNullException($"'{nameof(sizes)}' is null");
                }

                if (sizes.Count <= 0)
                {
                    throw new ArgumentOutOfRangeException($"'{nameof(sizes)}' does not have any items");
                }

                if (sizes.Count > Enum.GetNames(typeof(TargetIdiom)).Length)
                {
                    throw new ArgumentOutOfRangeException($"'{nameof(sizes)}' has too many elements");
                }
            }

            /// <summary>
            /// After Validate, the first item is treated as the phone value and the second as the
            /// tablet value.
            /// </summary>
            public static double GetSizeByTargetIdiom(System.Collections.Generic.IList<double> sizes)
            {
                Validate(sizes);

                return GetSizeByTargetIdiom(sizes[0],
                                           sizes[1]);
            }

            /// <summary>
            /// Only Phone takes the first value; every other idiom takes the tablet value. This
            /// default is the opposite of Font.GetNamedSize(Type, phone, tablet), where only Tablet
            /// takes the tablet size.
            /// </summary>
            public static double GetSizeByTargetIdiom(double phone, double tablet)
            {
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    return phone;
                }
                else
                {
                    return tablet;
                }
            }
        }

        /// <summary>
        /// Wraps the media picker calls. A flag records that an external media app is open, and a
        /// picked result is dropped when the device connection was lost in the meantime.
        /// </summary>
        public static class Media
        {
            public static bool IsExternalMediaAppLaunched { get; set; }

            /// <summary>
            /// Clears the launch flag first. It reports a lost connection only on Android when
            /// settings say the device is not connected; on other platforms it always returns true.
            /// </summary>
            public static bool AreWeStillConnected()
            {
                IsExternalMediaAppLaunched = false;
                if (!Settings.Current.IsConnectedToDevice
                    && (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.Android))
                {
                    return false;
                }
                return true;
            }

            public static async Task<Sharelink.Plugin.Abstractions.Media.MediaFile> TakePhotoAsync()
            {
                // The flag is set before the picker is awaited and is cleared when
                // HandleLoosingConnection calls AreWeStillConnected after it returns.
                IsExternalMediaAppLaunched = true;
                return HandleLoosingConnection(await Sharelink.Plugin.Media.CrossMedia.TakePhotoAsync());
            }

            public static async Task<Sharelink.Plugin.Abstractions.Media.MediaFile> PickPhotoAsync(Sharelink.Plugin.Abstractions.Media.PickMediaOptions options = null, bool useCloud = false)
            {
                IsExternalMediaAppLaunched = true;
                return HandleLoosingConnection(await Sharelink.Plugin.Media.CrossMedia.PickPhotoAsync(options, useCloud));
            }

            public static async Task<Sharelink.Plugin.Abstractions.Media.MediaFile> PickVideoAsync()
            {
                IsExternalMediaAppLaunched = true;
                return HandleLoosingConnection(await Sharelink.Plugin.Media.CrossMedia.PickVideoAsync());
            }


            /// <summary>
            /// For example, on Android with IsConnectedToDevice false, a picked photo is discarded
            /// and null is returned, while on iOS the media passes through unchanged. A null media
            /// stays null in either case.
            /// </summary>
            private static Sharelink.Plugin.Abstractions.Media.MediaFile HandleLoosingConnection(Sharelink.Plugin.Abstractions.Media.MediaFile media)
            {
                Sharelink.Plugin.Abstractions.Media.MediaFile toBeReturn = null;

                if (AreWeStillConnected())
                {
                    toBeReturn = media;
                }
                else
                {
                    Sharelink.Plugin.Utility.CrossUtility.Current.DebugLogger.Trace(LogLevel.Debug, "Connection has lost, return null instead");
                }

                return toBeReturn;
            }
        }

        public static class Size
        {
            /// <summary>
            /// Uses the same index order as Font.GetNamedSize: 0 iOS tablet, 1 Android tablet, 2
            /// iOS phone, 3 Android phone. Each element is already a T, and Convert.ChangeType into
            /// its own type returns an equal value.
            /// </summary>
            public static T GetSize<T>(System.Collections.Generic.IList<T> sizes)
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS
                        ? (T)Convert.ChangeType(sizes[0], typeof(T))  // a default label size for iOS tablets
                        : (T)Convert.ChangeType(sizes[1], typeof(T)); // a default label size for Android tablets
                }
                else
                {
                    return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS
                        ? (T)Convert.ChangeType(sizes[2], typeof(T))   // a default label size for iOS phone
                        : (T)Convert.ChangeType(sizes[3], typeof(T)); // a default label size for Android phone
                }
            }

            /// <summary>
            /// The four sizes in GetSize(IList) order: iOS tablet, Android tablet, iOS phone,
            /// Android phone.
            /// </summary>
            public static T GetSize<T>(T iOSTablet, T androidTablet, T iOSPhone, T androidPhone)
            {
                return GetSize<T>(new System.Collections.Generic.List<T> { iOSTablet, androidTablet, iOSPhone, androidPhone });
            }

            /// <summary>
            /// Only Phone takes the first argument; tablets and every other idiom take the second.
            /// </summary>
            public static T GetSize<T>(T phone, T tablet)
            {
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    return phone;
                }
                else
                {
                    return tablet;
                }
            }

            /// <summary>
            /// A non-generic double version of the four-entry lookup, indexed the same way and
            /// without conversion.
            /// </summary>
            public static double GetSize( System.Collections.Generic.IList<double> sizes)
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS
                        ? sizes[0]  // a default label size for iOS tablets
                        : sizes[1]; // a default label size for Android tablets
                }
                else
                {
                    return CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS
                        ? sizes[2]   // a default label size for iOS phone
                        : sizes[3]; // a default label size for Android phone
                }
            }
        }

        #endregion
    }
}
