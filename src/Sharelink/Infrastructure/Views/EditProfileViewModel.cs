/*
 * Builds the edit-profile menu. The constructor sets the page title from SharelinkApp.Labels and
 * fills EditProfileItems with two rows. Each row is wired to a lazily created command that pushes
 * another page onto the navigation stack of Application.Current.MainPage. Each row also carries
 * the isFromDiscoveryPage flag in its Parameter, as the string "True" or "False", and a tap hands
 * that string to the command.
 */
using Lanterex;
using Newtonsoft.Json;
using Sharelink.Data.Abstractions.Collections;
using static Sharelink.Data.Abstractions.Models;
using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Plugin;
using Sharelink.Plugin.Abstractions;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using MenuItem = Sharelink.Infrastructure.Model.MenuItem;

namespace Sharelink.Infrastructure.Views
{
    public class EditProfileViewModel : ViewModelBase
    {
        public ObservableRangeCollection<MenuItem> EditProfileItems { get; }

        public EditProfileViewModel(bool isFromDiscoveryPage = false)
        {
            EditProfileItems = new ObservableRangeCollection<MenuItem>();

            Title = SharelinkApp.Labels.GetValue("EditProfile");

            // Reading UsernameCommand and LoginSettingsCommand here creates and caches each
            // command, so the rows and any later reads share one instance.
            var e = new MenuItem[]
            {
                new MenuItem()
                {
                    Title = SharelinkApp.Labels.GetValue("Username"),
                    IconRight = ImageSources.Forward,
                    SubTitle = string.Empty,
                    Command = UsernameCommand,
                    Parameter = isFromDiscoveryPage.ToString()
                },
                new MenuItem()
                {
                    Title = SharelinkApp.Labels.GetValue("LoginSettings"),
                    IconRight = ImageSources.Forward,
                    SubTitle = string.Empty,
                    Command = LoginSettingsCommand,
                    Parameter = isFromDiscoveryPage.ToString()
                }
            };

            // The collection was created empty just above, so after this call EditProfileItems
            // holds exactly these two rows in this order.
            EditProfileItems.AddRange(e, NotifyCollectionChangedAction.Add);
        }

        /// <summary>
        /// JsonIgnore makes Json.NET skip the command properties when this view model is
        /// serialized.
        /// </summary>
        [JsonIgnore]
        public ICommand UsernameCommand => usernameCommand ?? (usernameCommand = new RelayCommand<string>(async t => await ExecuteUsernameCommandAsync(t), false));
        /// <summary>
        /// Backing field for the cached command; it stays null until UsernameCommand is first read.
        /// </summary>
        private ICommand usernameCommand;
        private async Task ExecuteUsernameCommandAsync(string arg)
        {
            // Pushes the username popup through the navigation of Application.Current.MainPage, so
            // a main page must already be set. The login view model comes from Locator.Current.
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new PopupUsernamePage(Locator.Current.Login, true), true);
        }

        [JsonIgnore]
        public ICommand LoginSettingsCommand => loginSettingsCommand ?? (loginSettingsCommand = new RelayCommand<string>(async t => await ExecuteLoginSettingsCommandAsync(t), false));
        private ICommand loginSettingsCommand;
        private async Task ExecuteLoginSettingsCommandAsync(string arg)
        {
            // Works like the username command, but pushes the login settings page and passes it
            // the discovery view model from Locator.Current.
            await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new LoginSettingsAllDevicesPage(Locator.Current.Discovery, true), true);
        }
    }
}
