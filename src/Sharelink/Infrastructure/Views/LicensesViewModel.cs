/*
 * Builds the list of third-party license entries for a licenses screen and opens the matching
 * license page when an entry is chosen. The constructor fills AboutItems with MenuItem rows. Each
 * row is bound to a lazily created RelayCommand<string> and carries the constructor's flag as the
 * text "True" or "False". When a row's command runs, its handler turns that text back into a bool
 * and builds a new license page with it. It then pushes that page onto the navigation stack of the
 * application's main page. Which rows appear depends on the device platform reported when the view
 * model is constructed.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Sharelink.Infrastructure.Toolkit.Services;

using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin;
using Sharelink.Plugin.Utility;

using Sharelink.Infrastructure.Model;

using Xamarin.Forms;

using Lanterex;
using Lanterex.Platform;


using Sharelink.Data.Abstractions.Collections;
using Newtonsoft.Json;

using MenuItem = Sharelink.Infrastructure.Model.MenuItem;


namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// View model behind the licenses list; ViewModelBase supplies the Title and NavigationService
    /// members used here.
    /// </summary>
    public class LicensesViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the command properties below; each stays null until its property is
        /// first read, and the constructor reads the property of every row it adds, so those
        /// commands exist once construction ends.
        /// </summary>
        ICommand showLicensePageHumanizerCommand;
        ICommand showLicensePageNewtonsoftCommand;
        ICommand showLicensePageRdaSocketsForPclCommand;
        ICommand showLicensePageConnectivityPluginCommand;
        ICommand showLicensePageSettingsPluginCommand;
        ICommand showLicensePageXamarinFormsToolkitCommand;
        ICommand showLicensePagePermissionsPluginCommand;
        ICommand showLicensePageSharePluginCommand;
        ICommand showLicensePagePopupPagePluginCommand;
        ICommand showLicensePageDeviceInformationPluginCommand;
        ICommand showLicensePageCarouselViewCommand;
        ICommand showLicensePageSocketRocketCommand;
        ICommand showLicensePageCurrentActivityCommand;
        ICommand showLicensePageMvvmLightToolkitCommand;
        ICommand showLicensePageAutofacCommand;
        ICommand showLicensePageToastMessagesForXamarinIOSCommand;


        /// <summary>
        /// Get-only, so the collection reference never changes; its rows are added only in the
        /// constructor and nothing else in this class adds or removes them.
        /// </summary>
        public ObservableRangeCollection<MenuItem> AboutItems { get; }

        /// <summary>
        /// isFromDiscoveryPage is not stored in a field; it reaches the license pages only through
        /// each row's Parameter string, so every row of one instance passes the same value.
        /// </summary>
        public LicensesViewModel(bool isFromDiscoveryPage = false)
        {
            // Created before any Add call, so the rows below are the only contents and they keep
            // the order in which they are added.
            AboutItems = new ObservableRangeCollection<MenuItem>();

            Title = "LICENSES";

            var versionNumber = CrossUtility.Current.Version.CurrentVersion;

            // Parameter is bool.ToString(), which yields "True" or "False"; the Execute handlers
            // test for "True", so true round-trips to true and false to false. Reading the Command
            // getter here creates the command now, and later reads return the same object. The
            // thirteen rows added before the platform checks appear on every platform.
            AboutItems.Add(new MenuItem() { Title = "Humanizer", IconRight = "icn_menu_caret_1F282E.png", SubTitle = string.Empty, Command = ShowLicensePageHumanizerCommand, Parameter = isFromDiscoveryPage.ToString() });
            AboutItems.Add(new MenuItem() { Title = "Newtonsoft", IconRight = "icn_menu_caret_1F282E.png", SubTitle = string.Empty, Command = ShowLicensePageNewtonsoftCommand, Parameter = isFromDiscoveryPage.ToString() });
            AboutItems.Add(new MenuItem() { Title = "Sockets Plugin", IconRight = "icn_menu_caret_1F282E.png", SubTitle = string.Empty, Command = ShowLicensePageRdaSocketsForPclCommand, Parameter = isFromDiscoveryPage.ToString() });
            AboutItems.Add(new MenuItem() { Title = "Connectivity Plugin", IconRight = "icn_menu_caret_1F282E.png", SubTitle = string.Empty, Command = ShowLicensePageConnectivityPluginCommand, Parameter = isFromDiscoveryPage.ToString() });
            AboutItems.Add(new MenuItem() { Title = "Settings Plugin", IconRight = "icn_menu_caret_1F282E.png", SubTitle = string.Empty, Command = ShowLicensePageSettingsPluginCommand, Parameter = isFromDiscoveryPage.ToString() });
            AboutItems.Add(new MenuItem() { Title = "Xamarin Forms Toolkit", IconRight = "icn_menu_caret_1F282E.png", SubTitle = string.Empty, Command = ShowLicensePageXamarinFormsToolkitCommand, Parameter = isFromDiscoveryPage.ToString() });

            AboutItems.Add(new MenuItem() { Title = "Permissions Plugin", IconRight = "icn_menu_caret_1F282E.png", SubTitle = string.Empty, Command = ShowLicensePagePermissionsPluginCommand, Parameter = isFromDiscoveryPage.ToString() });
            AboutItems.Add(new MenuItem() { Title = "Share Plugin", IconRight = "icn_menu_caret_1F282E.png", SubTitle = string.Empty, Command = ShowLicensePageSharePluginCommand, Parameter = isFromDiscoveryPage.ToString() });
            AboutItems.Add(new MenuItem() { Title = "Popup Page Plugin for Xamarin Forms", IconRight = "icn_menu_caret_1F282E.png", SubTitle = string.Empty, Command = ShowLicensePagePopupPagePluginCommand, Parameter = isFromDiscoveryPage.ToString() });
            AboutItems.Add(new MenuItem() { Title = "Device Information Plugin", IconRight = "icn_menu_caret_1F282E.png", SubTitle = string.Empty, Command = ShowLicensePageDeviceInformationPluginCommand, Parameter = isFromDiscoveryPage.ToString() });
            AboutItems.Add(new MenuItem() { Title = "Carousel View", IconRight = "icn_menu_caret_1F282E.png", SubTitle = string.Empty, Command = ShowLicensePageCarouselViewCommand, Parameter = isFromDiscoveryPage.ToString() });
            AboutItems.Add(new MenuItem() { Title = "MVVM Light Toolkit", IconRight = "icn_menu_caret_1F282E.png", SubTitle = string.Empty, Command = ShowLicensePageMvvmLightToolkitCommand, Parameter = isFromDiscoveryPage.ToString() });
            AboutItems.Add(new MenuItem() { Title = "Autofac", IconRight = "icn_menu_caret_1F282E.png", SubTitle = string.Empty, Command = ShowLicensePageAutofacCommand, Parameter = isFromDiscoveryPage.ToString() });

            // On iOS two rows are appended after the common thirteen, giving 15 rows in all.
            if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
            {
                AboutItems.Add(new MenuItem() { Title = "Socket Rocket", IconRight = "icn_menu_caret_1F282E.png", SubTitle = string.Empty, Command = ShowLicensePageSocketRocketCommand, Parameter = isFromDiscoveryPage.ToString() });
                AboutItems.Add(new MenuItem() { Title = "Toast messages for Xamarin.iOS", IconRight = "icn_menu_caret_1F282E.png", SubTitle = string.Empty, Command = ShowLicensePageToastMessagesForXamarinIOSCommand, Parameter = isFromDiscoveryPage.ToString() });
            }

            // A separate if rather than else, but the platform has a single value, so at most one
            // of the two blocks runs. Android gives 14 rows; any other platform keeps only the 13
            // common ones.
            if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android)
            {
                AboutItems.Add(new MenuItem() { Title = "Current Activity Plugin for Xamarin.Android", IconRight = "icn_menu_caret_1F282E.png", SubTitle = string.Empty, Command = ShowLicensePageCurrentActivityCommand, Parameter = isFromDiscoveryPage.ToString() });
            }
        }

        /// <summary>
        /// JsonIgnore keeps this command out of Newtonsoft.Json serialization of the view model.
        /// The ?? means the first read creates the RelayCommand&lt;string&gt; and stores it in the
        /// backing field, and later reads return that instance. The lambda forwards the row's
        /// Parameter string to the Execute method below. Every command property in this class
        /// follows this pattern and differs only in the handler it calls.
        /// </summary>
        [JsonIgnore]
        public ICommand ShowLicensePageHumanizerCommand =>
            showLicensePageHumanizerCommand ??
            (showLicensePageHumanizerCommand = new RelayCommand<string>(async t => await ExecuteShowLicensePageHumanizerAsync(t)));

        /// <summary>
        /// arg == "True" is an exact, case-sensitive comparison: "True" gives true, while "False",
        /// null or any other text such as "true" gives false.
        /// </summary>
        async Task ExecuteShowLicensePageHumanizerAsync(string arg) 
        {
            // Uses the Navigation of Application.Current.MainPage, so a main page must be set when
            // the command runs. A new page instance is built on each run, so running the command
            // twice pushes two pages.
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new LicensePageHumanizer(arg == "True"));
        }

        /// <summary>
        /// Same lazy pattern as the Humanizer command; only the page opened differs.
        /// </summary>
        [JsonIgnore]
        public ICommand ShowLicensePageNewtonsoftCommand =>
            showLicensePageNewtonsoftCommand ??
            (showLicensePageNewtonsoftCommand = new RelayCommand<string>(async t => await ExecuteShowLicensePageNewtonsoftAsync(t)));

        /// <summary>
        /// A row built with isFromDiscoveryPage false sends "False", so this page is constructed
        /// with false.
        /// </summary>
        async Task ExecuteShowLicensePageNewtonsoftAsync(string arg) 
        {
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new LicensePageNewtonsoft(arg == "True"));
        }

        /// <summary>
        /// Bound to the row titled "Sockets Plugin"; the row title and the command name differ, so
        /// search by command when tracing a row.
        /// </summary>
        [JsonIgnore]
        public ICommand ShowLicensePageRdaSocketsForPclCommand =>
            showLicensePageRdaSocketsForPclCommand ??
            (showLicensePageRdaSocketsForPclCommand = new RelayCommand<string>(async t => await ExecuteShowLicensePageRdaSocketsForPclAsync(t)));

        async Task ExecuteShowLicensePageRdaSocketsForPclAsync(string arg) 
        {
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new LicensePageRdaSocketsForPcl(arg == "True"));
        }

        /// <summary>
        /// Created during construction on every platform, since its row is one of the common
        /// thirteen.
        /// </summary>
        [JsonIgnore]
        public ICommand ShowLicensePageConnectivityPluginCommand =>
            showLicensePageConnectivityPluginCommand ??
            (showLicensePageConnectivityPluginCommand = new RelayCommand<string>(async t => await ExecuteShowLicensePageConnectivityPluginAsync(t)));

        async Task ExecuteShowLicensePageConnectivityPluginAsync(string arg) 
        {
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new LicensePageConnectivityPlugin(arg == "True"));
        }

        /// <summary>
        /// Same caching rule: the field holds the one command instance handed to the row.
        /// </summary>
        [JsonIgnore]
        public ICommand ShowLicensePageSettingsPluginCommand =>
            showLicensePageSettingsPluginCommand ??
            (showLicensePageSettingsPluginCommand = new RelayCommand<string>(async t => await ExecuteShowLicensePageSettingsPluginAsync(t)));

        async Task ExecuteShowLicensePageSettingsPluginAsync(string arg) 
        {
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new LicensePageSettingsPlugin(arg == "True"));
        }

        [JsonIgnore]
        public ICommand ShowLicensePageXamarinFormsToolkitCommand =>
            showLicensePageXamarinFormsToolkitCommand ??
            (showLicensePageXamarinFormsToolkitCommand = new RelayCommand<string>(async t => await ExecuteShowLicensePageXamarinFormsToolkitAsync(t)));

        /// <summary>
        /// Converts the Parameter text to a bool the same way as every other handler before
        /// building the page.
        /// </summary>
        async Task ExecuteShowLicensePageXamarinFormsToolkitAsync(string arg) 
        {
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new LicensePageXamarinFormsToolkit(arg == "True"));
        }

        [JsonIgnore]
        public ICommand ShowLicensePagePermissionsPluginCommand =>
            showLicensePagePermissionsPluginCommand ??
            (showLicensePagePermissionsPluginCommand = new RelayCommand<string>(async t => await ExecuteShowLicensePagePermissionsPluginAsync(t)));

        /// <summary>
        /// The push is awaited, so the returned task finishes only once NavigationService.PushAsync
        /// has finished.
        /// </summary>
        async Task ExecuteShowLicensePagePermissionsPluginAsync(string arg) 
        {
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new LicensePagePermissionsPlugin(arg == "True"));
        }

        [JsonIgnore]
        public ICommand ShowLicensePageSharePluginCommand =>
            showLicensePageSharePluginCommand ??
            (showLicensePageSharePluginCommand = new RelayCommand<string>(async t => await ExecuteShowLicensePageSharePluginAsync(t)));

        async Task ExecuteShowLicensePageSharePluginAsync(string arg) 
        {
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new LicensePageSharePlugin(arg == "True"));
        }

        /// <summary>
        /// Bound to the row titled "Popup Page Plugin for Xamarin Forms".
        /// </summary>
        [JsonIgnore]
        public ICommand ShowLicensePagePopupPagePluginCommand =>
            showLicensePagePopupPagePluginCommand ??
            (showLicensePagePopupPagePluginCommand = new RelayCommand<string>(async t => await ExecuteShowLicensePagePopupPagePluginAsync(t)));

        async Task ExecuteShowLicensePagePopupPagePluginAsync(string arg) 
        {
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new LicensePagePopupPagePlugin(arg == "True"));
        }

        /// <summary>
        /// Common row, so this command is created during construction on every platform.
        /// </summary>
        [JsonIgnore]
        public ICommand ShowLicensePageDeviceInformationPluginCommand =>
            showLicensePageDeviceInformationPluginCommand ??
            (showLicensePageDeviceInformationPluginCommand = new RelayCommand<string>(async t => await ExecuteShowLicensePageDeviceInformationPluginAsync(t)));

        async Task ExecuteShowLicensePageDeviceInformationPluginAsync(string arg) 
        {
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new LicensePageDeviceInformationPlugin(arg == "True"));
        }

        [JsonIgnore]
        public ICommand ShowLicensePageCarouselViewCommand =>
            showLicensePageCarouselViewCommand ??
            (showLicensePageCarouselViewCommand = new RelayCommand<string>(async t => await ExecuteShowLicensePageCarouselViewAsync(t)));

        /// <summary>
        /// Like the others, depends on Application.Current.MainPage being set when the command
        /// runs.
        /// </summary>
        async Task ExecuteShowLicensePageCarouselViewAsync(string arg) 
        {
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new LicensePageCarouselView(arg == "True"));
        }

        /// <summary>
        /// The constructor reads this property only on iOS, so on other platforms the field stays
        /// null unless some other code reads it.
        /// </summary>
        [JsonIgnore]
        public ICommand ShowLicensePageSocketRocketCommand =>
            showLicensePageSocketRocketCommand ??
            (showLicensePageSocketRocketCommand = new RelayCommand<string>(async t => await ExecuteShowLicensePageSocketRocketAsync(t)));

        /// <summary>
        /// Reached only from the iOS row, unless another caller binds to this command.
        /// </summary>
        async Task ExecuteShowLicensePageSocketRocketAsync(string arg) 
        {
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new LicensePageSocketRocket(arg == "True"));
        }

        /// <summary>
        /// The constructor reads this property only on Android, so its field is filled there and
        /// stays null elsewhere until first read.
        /// </summary>
        [JsonIgnore]
        public ICommand ShowLicensePageCurrentActivityCommand =>
            showLicensePageCurrentActivityCommand ??
            (showLicensePageCurrentActivityCommand = new RelayCommand<string>(async t => await ExecuteShowLicensePageCurrentActivityAsync(t)));

        /// <summary>
        /// Same "True" test as the other handlers; the Android row passes the constructor flag as
        /// text.
        /// </summary>
        async Task ExecuteShowLicensePageCurrentActivityAsync(string arg) 
        {
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new LicensePageCurrentActivity(arg == "True"));
        }

        /// <summary>
        /// Bound to the common row titled "MVVM Light Toolkit", which the constructor adds after
        /// the Carousel View row.
        /// </summary>
        [JsonIgnore]
        public ICommand ShowLicensePageMvvmLightToolkitCommand =>
            showLicensePageMvvmLightToolkitCommand ??
            (showLicensePageMvvmLightToolkitCommand = new RelayCommand<string>(async t => await ExecuteShowLicensePageMvvmLightToolkitAsync(t)));

        async Task ExecuteShowLicensePageMvvmLightToolkitAsync(string arg) 
        {
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new LicensePageMvvmLightToolkit(arg == "True"));
        }

        /// <summary>
        /// The last of the common rows; its command is created as the constructor adds the
        /// thirteenth row.
        /// </summary>
        [JsonIgnore]
        public ICommand ShowLicensePageAutofacCommand =>
            showLicensePageAutofacCommand ??
            (showLicensePageAutofacCommand = new RelayCommand<string>(async t => await ExecuteShowLicensePageAutofacAsync(t)));

        async Task ExecuteShowLicensePageAutofacAsync(string arg) 
        {
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new LicensePageAutofac(arg == "True"));
        }

        /// <summary>
        /// The second iOS-only command; the constructor creates it right after the Socket Rocket
        /// one, so both exist on iOS and neither does elsewhere until read.
        /// </summary>
        [JsonIgnore]
        public ICommand ShowLicensePageToastMessagesForXamarinIOSCommand =>
            showLicensePageToastMessagesForXamarinIOSCommand ??
            (showLicensePageToastMessagesForXamarinIOSCommand = new RelayCommand<string>(async t => await ExecuteShowLicensePageToastMessagesForXamarinIOSAsync(t)));

        /// <summary>
        /// Ends the set of handlers; each one builds one page type, and adding a license means
        /// adding a field, a property, a handler and a row in the constructor.
        /// </summary>
        async Task ExecuteShowLicensePageToastMessagesForXamarinIOSAsync(string arg) 
        {
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new LicensePageToastMessagesForXamarinIOS(arg == "True"));
        }
    }
}
