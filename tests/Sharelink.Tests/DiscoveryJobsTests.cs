using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lanterex.IOC;
using Lanterex.Platform.Abstractions;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views;
using Sharelink.Plugin.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static Sharelink.Tests.ConnectJobsTests;

namespace Sharelink.Tests
{
    /// <summary>
    /// The discovery page's jobs from a started app: sort, search, connect from a card
    /// and add a device by hand. Runs only inside a network namespace of its own
    /// (README): the app probes and connects to 127.0.0.1.
    /// </summary>
    [Collection("Forms host")]
    public class DiscoveryJobsTests
    {
        /// <summary>
        /// As MainActivity (SetIoc, LoadApplication) on a start that is not the first and has no
        /// default device, with no saved devices; gives the discovery page's view model.
        /// </summary>
        internal static DiscoveryViewModelBase StartApp()
        {
            TestPlatformServices.StartAndroidHost(() =>
            {
                MessageCenter.Message.SetAppResource(new Sharelink.Droid.a01(() => new byte[0]));
            });

            Settings.Current.FirstRun = false;
            Settings.Current.DefaultDevice = string.Empty;
            Settings.Current.AllDevices = string.Empty;
            Settings.Current.RememberMeHistory = string.Empty;
            if (!(Application.Current is SharelinkApp))
                TestPlatformServices.OnMainThread(() => TestPlatformServices.NewApp());
            var discovery = (DiscoveryViewModelBase)Locator.Current.Discovery;
            TestPlatformServices.OnMainThread(() =>
            {
                discovery.LoadSettings();
                discovery.MyDiscoveredDevices.Clear();
                discovery.CurrentPosition = 0;
            });
            Settle();
            return discovery;
        }

        internal static void Settle()
        {
            for (var i = 0; i < 4; i++)
                TestPlatformServices.OnMainThread(() => { });
        }

        /// <summary>
        /// Cancels the connect wizard as a user does, once its modal page is up, and waits until the
        /// wizard has ended and its page has gone (all async, on the main thread), so that the next
        /// test opens it anew.
        /// </summary>
        static void EndWizard()
        {
            var wizard = Locator.Current.ConnectDeviceService.ConnectWizardVM;
            var navigation = Application.Current.MainPage.Navigation;
            SpinWait.SpinUntil(() => !wizard.IsConnectWizardVisible || navigation.ModalStack.Count > 0, 5000);
            wizard.CancelConnectWizard();
            SpinWait.SpinUntil(() => !wizard.IsConnectWizardVisible && navigation.ModalStack.Count == 0, 5000);
            Settle();
        }

        /// <summary>
        /// A device answering discovery, handed to the list as the discovery view model does.
        /// </summary>
        internal static IDiscoveredDeviceViewModel Discover(IDiscoveryViewModel discovery, string hostName, string users)
        {
            var mac = string.Join(":", Guid.NewGuid().ToByteArray().Take(6).Select(b => b.ToString("X2")));
            var model = new DiscoveredDevice { MacAddress = mac, IPAddress = "127.0.0.1", HostName = hostName, ConnectionCount = users, Firmware = "1.5.0.20" };
            var device = CrossUtility.Current.AddDeviceOnUIThread(discovery, new DiscoveredEventArgs(model));
            Settle();
            return device;
        }

        [Fact]
        public void Sorting_reorders_the_cards_by_the_key_and_direction_picked()
        {
            var discovery = StartApp();
            Discover(discovery, "room-a", "3");
            Discover(discovery, "room-c", "0");
            Discover(discovery, "room-b", "12");
            Func<string[]> shown = () => discovery.AllDevices.Select(d => d.Model.HostName).ToArray();

            // As the sort picker does when an item is picked.
            void Pick(string item)
            {
                TestPlatformServices.OnMainThread(() =>
                {
                    discovery.SelectedSortItemAndDirection = discovery.SortItemsAndDirection.Single(i => ((Sharelink.Plugin.Abstractions.ViewModelBase)i).Title == item);
                    discovery.SortCommandWithDirection.Execute(null);
                });
                Settle();
            }

            Pick("User Count (High-Low)");
            Assert.Equal(new[] { "room-b", "room-a", "room-c" }, shown());
            Assert.Equal("icn_toolbar_sort_desc.png", discovery.DiscoveryFilterIcon);

            Pick("User Count (Low-High)");
            Assert.Equal(new[] { "room-c", "room-a", "room-b" }, shown());
            Assert.Equal("icn_toolbar_sort.png", discovery.DiscoveryFilterIcon);

            Pick("Hostname (Z-A)");
            Assert.Equal(new[] { "room-c", "room-b", "room-a" }, shown());
        }

        [Fact]
        public void Search_lists_the_devices_matching_the_typed_text_and_hands_on_the_one_picked()
        {
            var discovery = StartApp();
            Discover(discovery, "room-101", "0");
            var wanted = Discover(discovery, "room-202", "1");
            Discover(discovery, "hall-1", "0");
            var picked = new List<object>();

            TestPlatformServices.OnMainThread(() =>
            {
                var page = new DiscoverySearchPage((s, e) => picked.Add(e.SelectedItem));
                var list = Tree(page).OfType<ListView>().Single();

                Tree(page).OfType<Entry>().Single().Text = "ROOM";
                Assert.Equal(new[] { "room-101", "room-202" }, list.ItemsSource.Cast<IDiscoveredDeviceViewModel>().Select(d => d.Model.HostName).OrderBy(n => n));

                Tree(page).OfType<Entry>().Single().Text = "202";
                Assert.Same(wanted, Assert.Single(list.ItemsSource.Cast<object>()));

                list.SelectedItem = wanted;
            });

            Assert.Same(wanted, Assert.Single(picked));
        }

        /// <summary>
        /// The device's https side on 127.0.0.1:443: settings.json, /api/login (token "token-7")
        /// and /api/wipc, whose upgrade it refuses (404), so the socket never opens here: its
        /// opening message is the table stop, which would end the test process (PLAN.md). With a
        /// password, login and the websocket without a session cookie need it (else 401).
        /// </summary>
        static HttpsDevice ServeDevice(ConcurrentQueue<string> requests, string password = null)
        {
            const string json = "{\"/avc/access\":{\"mode\":\"full_control\",\"current_mode\":\"full_control\"},\"/avc/confirm_code\":{\"mode\":\"none\"},"
                + "\"/avc/connections/approved_count\":0,\"/network/interfaces/eth0\":{\"ip_address\":\"127.0.0.1\",\"mac_address\":\"00:05:A6:12:34:56\"},"
                + "\"/unit/name\":\"room-7\",\"/unit/version\":{\"filesystems/running\":\"1.5.0.20\"},\"/avc/client_settings\":{\"mask_ip_addr\":false},"
                + "\"/standby_screen\":{\"presentation_mode\":\"disabled\"}}";
            return new HttpsDevice(443, (line, headers) =>
            {
                var request = line + string.Concat(new[] { "Cookie", "Sec-WebSocket-Protocol" }.Where(headers.ContainsKey).Select(h => $" | {h}: {headers[h]}"));
                var body = request.Contains("settings.json") ? json : "token-7";
                var status = request.Contains("/api/wipc") ? HttpStatusCode.NotFound : HttpStatusCode.OK;
                var login = headers.TryGetValue("Authorization", out var basic) ? Encoding.UTF8.GetString(Convert.FromBase64String(basic.Substring(6))) : null;
                if (password != null && !request.Contains("settings.json") && !request.Contains("Cookie:") && login?.Split(':')[1] != password)
                    status = HttpStatusCode.Unauthorized;
                requests.Enqueue(request + " -> " + (int)status);
                return (status, body);
            });
        }

        [Fact]
        public async Task Tapping_a_card_reads_the_settings_fetches_a_token_and_asks_for_the_websocket_whose_opening_message_is_the_table_stop()
        {
            var discovery = StartApp();
            var card = Discover(discovery, "room-7", "0");
            var requests = new ConcurrentQueue<string>();
            using var room = ServeDevice(requests);
            try
            {
                // As a card tap does for a device not flagged Reachable (Discovery.cs).
                var connected = await Locator.Current.ConnectDeviceService.Connect(ConnectWizardViewType.CONNECT_WITHOUT_UDP_DATA, card);

                Assert.False(connected);
                Assert.Equal(new[]
                {
                    "GET /www/public/.settings/settings.json HTTP/1.1 -> 200",
                    "GET /www/public/.settings/settings.json HTTP/1.1 -> 200",
                    "POST /api/login HTTP/1.1 -> 200",
                    "GET /api/wipc HTTP/1.1 | Cookie: NortxeSession=token-7 | Sec-WebSocket-Protocol: lanterex-wipc -> 404",
                }, requests);
                // The message the socket sends once open (WebSocketWrapperBase.WebSocket_Opened).
                Assert.Throws<KeyNotFoundException>(() => MessageCenter.Message.GetModel());
            }
            finally
            {
                room.Dispose();
                EndWizard();
            }
        }

        [Fact]
        public async Task A_device_refusing_the_login_gets_the_password_page_which_refuses_a_wrong_password_logs_in_with_the_right_one_and_says_why_when_the_connection_is_lost()
        {
            var discovery = StartApp();
            var card = Discover(discovery, "room-8", "0");
            var service = Locator.Current.ConnectDeviceService;
            var requests = new ConcurrentQueue<string>();
            using var room = ServeDevice(requests, "s3cret");
            try
            {
                // A card tap: the login and the websocket are refused (401).
                Assert.False(await service.Connect(ConnectWizardViewType.CONNECT_WITHOUT_UDP_DATA, card));
                Assert.Equal(ConnectWizardViewType.PAGE_PASSWORD, service.ConnectWizardVM.CurrentView);
                Assert.Equal("GET /api/wipc HTTP/1.1 | Sec-WebSocket-Protocol: lanterex-wipc -> 401", requests.Last());

                // CONTINUE on the password page (AuthenticatePasswordView) with a wrong password.
                card.Credentials.Password = "wrong";
                Assert.False(await service.Connect(ConnectWizardViewType.PAGE_PASSWORD, card));
                Assert.Equal(ConnectWizardViewType.PAGE_PASSWORD, service.ConnectWizardVM.CurrentView);
                Assert.Equal("Invalid Password. Try Again.", service.ConnectWizardVM.Message);
                Assert.Equal(1, service.ConnectWizardVM.ConnectAttempts);

                // The right one is taken and the websocket asked for with the session.
                requests.Clear();
                card.Credentials.Password = "s3cret";
                await service.Connect(ConnectWizardViewType.PAGE_PASSWORD, card);
                Assert.Equal(new[]
                {
                    "POST /api/login HTTP/1.1 -> 200",
                    "GET /api/wipc HTTP/1.1 | Cookie: NortxeSession=token-7 | Sec-WebSocket-Protocol: lanterex-wipc -> 404",
                }, requests);

                // The connection is lost while the wizard is up: it says so.
                var navigation = Application.Current.MainPage.Navigation;
                WaitFor(() => navigation.ModalStack.Count > 0);
                Assert.Equal(new[] { "Lost Connection: You have been disconnected from the ShareLink Pro device." }, LostConnectionAlerts(navigation.ModalStack.Last()));
            }
            finally
            {
                room.Dispose();
                EndWizard();
            }
        }

        [Fact]
        public async Task Adding_by_hand_refuses_a_bad_host_with_its_message_and_keeps_an_unanswering_address_in_the_manual_list()
        {
            var discovery = StartApp();
            var service = Locator.Current.ConnectDeviceService;
            try
            {
                // Manual tab "+", then CONTINUE with what was typed (AuthenticateAddView).
                await service.AddManualDevice();
                var device = service.ConnectWizardVM.Device;
                device.Credentials.HostName = "room_1";
                Assert.False(await service.Connect(ConnectWizardViewType.PAGE_ADD_DEVICE, device));
                Assert.Equal("Invalid Hostname", service.ConnectWizardVM.Message);
                Assert.Empty(discovery.MyManuallyAddedDevices);

                // Nothing answers on 127.0.0.1: the probe fails and the device is kept.
                device.Credentials.HostName = "127.0.0.1";
                Assert.False(await service.Connect(ConnectWizardViewType.PAGE_ADD_DEVICE, device));
                Settle();
                var added = Assert.Single(discovery.MyManuallyAddedDevices);
                Assert.Same(device, added);
                Assert.Equal("127.0.0.1", added.Model.IPAddress);
                Assert.True(added.IsManualDevice);
                // The wizard ends once the unicast list is emptied (DoneConnectWizard, async).
                Assert.True(SpinWait.SpinUntil(() => !service.ConnectWizardVM.IsConnectWizardVisible, 5000));
            }
            finally
            {
                EndWizard();
                // The add's main-thread work ends with a second's wait (NoConnectionButDeviceAdded)
                // that reads the Locator, which later tests set up anew.
                Thread.Sleep(1500);
                Settle();
            }
        }
    }
}
