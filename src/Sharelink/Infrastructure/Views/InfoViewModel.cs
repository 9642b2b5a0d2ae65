/*
 * A view model for the About screen holds three menu items, for licenses, the EULA and the privacy
 * policy, each bound to a command created on first read. The constructor inverts
 * showDisconnectButton and passes it as a string parameter to the first two items. The commands
 * turn that string back into a bool by comparing it with true.ToString(). The privacy item has no
 * parameter and opens a fixed web address in the system browser.
 */
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Windows.Input;

using Lanterex;
using Lanterex.Platform.Abstractions.Utility;

using Newtonsoft.Json;

using Xamarin.Essentials;
using Xamarin.Forms;

using Sharelink.Data.Abstractions.Collections;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;
using static System.String;
using CrossUtility = Sharelink.Plugin.Utility.CrossUtility;
using MenuItem = Sharelink.Infrastructure.Model.MenuItem;

namespace Sharelink.Infrastructure.Views
{
    public class InfoViewModel : ViewModelBase
    {
        private ICommand showLicensesCommand;
        private ICommand showEulaCommand;
        private ICommand showPrivacyPolicyCommand;
        /// <summary>
        /// The items are added once in the constructor; the collection is exposed read-only as a
        /// property but can still be changed.
        /// </summary>
        public ObservableRangeCollection<MenuItem> AboutItems { get; }

        public InfoViewModel(bool showDisconnectButton)
        {

            AboutItems = new ObservableRangeCollection<MenuItem>();
            Title = "ABOUT";
            string version = CrossUtility.Current.Version.CurrentVersion;


            // Reading the command properties here creates the three commands before the items
            // exist. For example, showDisconnectButton false gives each of the first two items the
            // parameter "True".
            AboutItems.AddRange(new[]
            {
                new MenuItem() { Title = "Licenses", SubTitle = string.Empty , IconRight = "icn_menu_caret_1F282E.png", IsHyperlink = false, Command = this.ShowLicensesCommand, Parameter = (!showDisconnectButton).ToString() },
                new MenuItem() { Title = "End User License Agreement", SubTitle = string.Empty , IconRight = null, IsHyperlink = true, Command = this.ShowEulaCommand, Parameter = (!showDisconnectButton).ToString()  },
                new MenuItem() { Title = "Privacy Policy", SubTitle = string.Empty , IconRight = null, IsHyperlink = true, Command = this.ShowPrivacyPolicyCommand  },

            }, NotifyCollectionChangedAction.Add);
        }

        [JsonIgnore]
        public ICommand ShowLicensesCommand
        {
            get
            {
                // The command is created on first read and cached, so every item bound to it
                // shares one instance.
                return this.showLicensesCommand ?? (this.showLicensesCommand = new RelayCommand<string>(async (t) =>
                   await this.ExecuteShowLicensesAsync(t), false));
            }
        }

        private async Task ExecuteShowLicensesAsync(string arg)
        {
            try
            {
                // The argument is true only when it equals "True" exactly; null or any other text
                // gives false.
                var showDisconnectButton = arg == true.ToString();
                var licensePage = new PopupLicensesPage(new LicensesViewModel(showDisconnectButton), showDisconnectButton);
                var nav = Application.Current.MainPage.Navigation;
                await NavigationService.PushAsync(nav, licensePage, animated: true);
                // After the license page is pushed, the top modal page on the same navigation is
                // popped.
                await NavigationService.PopModalAsync(nav, true);
            }
            catch (Exception e)
            {
                // Any failure in the navigation above is logged and not rethrown.
                CrossUtility.Current.DebugLogger.Error(e);
            }
        }

        [JsonIgnore]
        public ICommand ShowEulaCommand
        {
            get
            {
                return this.showEulaCommand ?? (this.showEulaCommand = new RelayCommand<string>(async (t) =>
                   await this.ExecuteShowEulaAsync(t), false));
            }
        }

        private async Task ExecuteShowEulaAsync(string arg)
        {
            // The same string-to-bool rule as ExecuteShowLicensesAsync applies, but here no
            // try/catch surrounds the navigation.
            var showDisconnectButton = arg == true.ToString();
            var licensePage = new LicensePageEula(showDisconnectButton);
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, licensePage, animated: true);
        }

        [JsonIgnore]
        public ICommand ShowPrivacyPolicyCommand
        {
            get
            {
                return this.showPrivacyPolicyCommand ?? (this.showPrivacyPolicyCommand = new RelayCommand<string>((t) =>
                    this.ExecuteShowPrivacyPolicyAsync(t), false));
            }
        }

        /// <summary>
        /// Runs synchronously and ignores its argument, opening the fixed address through
        /// Device.OpenUri.
        /// </summary>
        private void ExecuteShowPrivacyPolicyAsync(string arg)
        {
            string url = "http://www.vendor.example/company/article.aspx?id=privacystatement";
            Device.OpenUri(new Uri(url));
        }
    }
}
