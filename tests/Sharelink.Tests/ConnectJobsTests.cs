using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lanterex.IOC;
using Lanterex.Platform.Abstractions;
using Lanterex.Platform.Messaging;
using Rg.Plugins.Popup.Services;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Infrastructure.Messages;
using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views;
using Sharelink.Plugin.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static Sharelink.Tests.DiscoveryJobsTests;

namespace Sharelink.Tests
{
    /// <summary>
    /// The start with a default device, the ELS PIN page, the saved login settings
    /// and the user name. Runs only inside a network namespace of its own (README):
    /// the device stands on 127.0.0.1.
    /// </summary>
    [Collection("Forms host")]
    public class ConnectJobsTests
    {
        /// <summary>
        /// As Android and MainActivity.SetIoc before LoadApplication, then the app's view models as
        /// SharelinkApp makes them; a later start finds no saved devices and no default.
        /// </summary>
        static IDiscoveryViewModel StartHost()
        {
            // Locator.Current.Init goes inside the setup action handed to the host start-up; the
            // settings below are set outside it, so they run on every call.
            TestPlatformServices.StartAndroidHost(() =>
            {
                Locator.Current.Init();
            });
            Settings.Current.FirstRun = false;
            Settings.Current.AllDevices = string.Empty;
            Settings.Current.RememberMeHistory = string.Empty;
            Settings.Current.DefaultDevice = string.Empty;
            // Runs on the main thread, after the settings above, so the view model loads the
            // emptied lists.
            TestPlatformServices.OnMainThread(() => Locator.Current.Discovery.LoadSettings());
            return Locator.Current.Discovery;
        }

        /// <summary>
        /// Room-1 on 127.0.0.1 answering discovery, handed to the list as the discovery view model
        /// does.
        /// </summary>
        static IDiscoveredDeviceViewModel Discover(IDiscoveryViewModel discovery)
        {
            // The IP, MAC, host name and firmware are the same ones that the ELS test's settings
            // and device list report for room-1.
            var model = new DiscoveredDevice { MacAddress = "00:05:A6:12:34:56", IPAddress = "127.0.0.1", HostName = "room-1", ConnectionCount = "0", Firmware = "1.5.0.20" };
            // Goes through the same path the discovery view model uses, and gets back the list
            // entry that tests then act on (set default, credentials).
            var device = CrossUtility.Current.AddDeviceOnUIThread(discovery, new DiscoveredEventArgs(model));
            Settle();
            return device;
        }

        /// <summary>
        /// Polls every 50 ms for up to 30 s, then checks once more, so a condition that turns true
        /// only at the deadline still passes; otherwise the assertion fails the test.
        /// </summary>
        internal static void WaitFor(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (!condition() && DateTime.UtcNow < deadline)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        /// <summary>
        /// Shows the page and loses the connection while it is up; gives the alerts the page shows
        /// ("title: message"), each answered OK.
        /// </summary>
        internal static string[] LostConnectionAlerts(Page page)
        {
            // The queue also serves as the subscriber key, so the Unsubscribe in finally removes
            // just this subscription.
            var alerts = new ConcurrentQueue<string>();
            MessagingCenter.Subscribe<Page, AlertArguments>(alerts, Page.AlertSignalName, (p, a) =>
            {
                alerts.Enqueue(a.Title + ": " + a.Message);
                // Answers the alert with OK, so page code that awaits DisplayAlert goes on to what
                // follows the alert.
                a.SetResult(true);
            });
            try
            {
                // Without IsPlatformEnabled, Forms holds a page's alerts back instead of sending
                // them on MessagingCenter, and this subscription would never see them.
                TestPlatformServices.OnMainThread(() =>
                {
                    ((IVisualElementController)page).IsPlatformEnabled = true;
                    ((IPageController)page).SendAppearing();
                    // What WebSocketWrapperBase.NotifyLosingConnection sends when the keep-alive stops.
                    CrossMessaging.Current.Send(new ConnectionClosedMessage { ConnectStatus = ConnectionClosedIdentity.LostConnection });
                });
                // Waits for the first alert only; Settle then lets any further alerts arrive
                // before the queue is copied.
                WaitFor(() => !alerts.IsEmpty);
                Settle();
                return alerts.ToArray();
            }
            finally
            {
                // Runs even when WaitFor fails, so no handler outlives the call and catches later
                // tests' alerts.
                MessagingCenter.Unsubscribe<Page, AlertArguments>(alerts, Page.AlertSignalName);
            }
        }

        /// <summary>
        /// Lazy, depth-first walk over logical children, the root first; it is only evaluated when
        /// enumerated, so results reflect the tree at that moment.
        /// </summary>
        internal static IEnumerable<Element> Tree(Element root)
        {
            yield return root;
            foreach (var child in ((IElementController)root).LogicalChildren)
                foreach (var e in Tree(child))
                    yield return e;
        }

        /// <summary>
        /// Label texts in tree order, skipping null and empty ones.
        /// </summary>
        internal static string[] Texts(Element root) => Tree(root).OfType<Label>().Where(l => !string.IsNullOrEmpty(l.Text)).Select(l => l.Text).ToArray();

        /// <summary>
        /// Throws InvalidCastException when the main page is not a NavigationPage.
        /// </summary>
        static Page RootPage(Application app) => ((NavigationPage)app.MainPage).RootPage;

        /// <summary>
        /// An https server on 127.0.0.1 with a self-signed certificate, as the device serves:
        /// answers each request from its path and query (null: 404), or from its request line and
        /// headers with a status, and keeps the request lines, and with them the session cookie
        /// and the body of each.
        /// </summary>
        internal sealed class HttpsDevice : IDisposable
        {
            readonly TcpListener listener;
            readonly X509Certificate2 certificate;
            /// <summary>
            /// Gets the raw request line and the header map, and returns the status and body to
            /// send.
            /// </summary>
            readonly Func<string, Dictionary<string, string>, (HttpStatusCode Status, string Body)> answer;
            /// <summary>
            /// Requests keeps only the request lines; Received also keeps the Cookie header (null
            /// when absent) and the body.
            /// </summary>
            public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
            public readonly ConcurrentQueue<(string Line, string Cookie, string Body)> Received = new ConcurrentQueue<(string, string, string)>();

            /// <summary>
            /// The request target is the second space-separated part: "GET /a?b=1 HTTP/1.1" gives
            /// "/a?b=1". A string answer becomes 200 with it as body; null becomes 404 with an
            /// empty body.
            /// </summary>
            public HttpsDevice(int port, Func<string, string> answer)
                : this(port, (line, headers) => answer(line.Split(' ')[1]) is string body ? (HttpStatusCode.OK, body) : (HttpStatusCode.NotFound, null))
            {
            }

            public HttpsDevice(int port, Func<string, Dictionary<string, string>, (HttpStatusCode Status, string Body)> answer)
            {
                // The rsa key and selfSigned are disposed when the constructor ends; the PFX round
                // trip leaves the kept certificate with a private key of its own for the TLS
                // handshake.
                using var rsa = RSA.Create(2048);
                var request = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                // Valid from a day back to a day ahead, so clock skew does not make it not yet
                // valid.
                using var selfSigned = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
                certificate = X509CertificateLoader.LoadPkcs12(selfSigned.Export(X509ContentType.Pfx), null);
                this.answer = answer;
                // Bound to the loopback only; with port 0 the system picks one, which Port then
                // reports.
                listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                // The accept loop runs in the background; listener.Stop in Dispose makes the
                // pending accept throw, which ends it. Each connection is served without awaiting,
                // so several can be open at once.
                Task.Run(async () =>
                {
                    while (true)
                    {
                        TcpClient tcp;
                        try { tcp = await listener.AcceptTcpClientAsync(); }
                        catch (Exception) { return; }
                        _ = Serve(tcp);
                    }
                });
            }

            public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

            /// <summary>
            /// One request per connection: the reply says Connection: close and the client is
            /// disposed after writing.
            /// </summary>
            async Task Serve(TcpClient tcp)
            {
                using (tcp)
                using (var tls = new SslStream(tcp.GetStream()))
                {
                    try
                    {
                        await tls.AuthenticateAsServerAsync(certificate);
                        var reader = new StreamReader(tls, Encoding.ASCII);
                        var line = await reader.ReadLineAsync();
                        var headers = new Dictionary<string, string>();
                        string header;
                        // Header lines are read up to the blank line and split at the first colon,
                        // skipping the colon and one space: "Content-Length: 12" gives key
                        // "Content-Length", value "12". A repeated name keeps its last value; a
                        // line without a colon throws, and the connection is dropped.
                        while (!string.IsNullOrEmpty(header = await reader.ReadLineAsync()))
                            headers[header.Substring(0, header.IndexOf(':'))] = header.Substring(header.IndexOf(':') + 2);
                        // Content-Length is read as a count of characters, which with ASCII equals
                        // the byte count; without the header the body is empty.
                        var length = headers.TryGetValue("Content-Length", out var value) ? int.Parse(value) : 0;
                        var content = new char[length];
                        if (length > 0)
                            await reader.ReadBlockAsync(content, 0, length);
                        // Recorded before the answer is made, so a request shows up even when the
                        // answer throws.
                        Requests.Enqueue(line);
                        Received.Enqueue((line, headers.GetValueOrDefault("Cookie"), new string(content)));
                        var (status, body) = answer(line, headers);
                        // Content-Length below is the UTF-8 byte count, which differs from the
                        // character count for non-ASCII bodies.
                        var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
                        // The standard reason phrase for the status, such as "Not Found" for 404
                        // or "Unauthorized" for 401.
                        var reason = new HttpResponseMessage(status).ReasonPhrase;
                        await tls.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 {(int)status} {reason}\r\nContent-Type: application/json\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n"));
                        await tls.WriteAsync(bytes);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            public void Dispose()
            {
                listener.Stop();
                // The certificate is disposed right after the listener stops.
                certificate.Dispose();
            }
        }

        [Fact]
        public void A_start_with_a_default_device_shows_the_spinner_reads_its_settings_and_refuses_it_in_Expo_mode()
        {
            // A default device with no https server at first, then a server answering only the
            // settings file.
            var discovery = StartHost();
            // Swipe → MORE → Make as Default.
            var device = Discover(discovery);
            TestPlatformServices.OnMainThread(() => device.SetDefaultCommand.Execute(null));
            var alerts = new ConcurrentQueue<string>();
            var subscriber = new object();
            // Keeps only alert titles; the subscriber object is the key used to unsubscribe.
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (p, a) => alerts.Enqueue(a.Title));
            // Confirm code "none" and a continuous standby presentation: the settings that the
            // test name calls Expo mode.
            const string locked = "{\"/avc/confirm_code\":{\"mode\":\"none\"},\"/standby_screen\":{\"presentation_mode\":\"continuous\"}}";
            using var room = new HttpsDevice(443, path => path == "/www/public/.settings/settings.json" ? locked : null);
            try
            {
                Application app = null;
                TestPlatformServices.OnMainThread(() =>
                {
                    // Enabled as the platform would, so the page's alerts are sent on
                    // MessagingCenter.
                    app = TestPlatformServices.NewApp();
                    ((IVisualElementController)app.MainPage).IsPlatformEnabled = true;
                });

                // The spinner stands until the device's settings are read.
                var spinner = RootPage(app);
                // Checked by type name, and its spinner must be running while the settings read is
                // pending.
                Assert.Equal("DummyPage", spinner.GetType().Name);
                Assert.True(Tree(spinner).OfType<ActivityIndicator>().Single().IsRunning);

                WaitFor(() => RootPage(app) is DiscoveryPage2);
                // Exactly one request: the settings file, and nothing after the refusal.
                Assert.Equal(new[] { "GET /www/public/.settings/settings.json HTTP/1.1" }, room.Requests);
                Assert.Equal(new[] { "Device Unavailable" }, alerts);
            }
            finally
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
                // Undoes the default set above, so it does not outlast this test.
                Settings.Current.DefaultDevice = string.Empty;
            }
        }

        [Fact]
        public void The_ELS_server_with_plus_display_gets_the_PIN_page_which_refuses_an_unlisted_code_and_offers_the_role_page_of_the_moderated_device_listed_under_its_code_which_says_why_when_the_connection_is_lost()
        {
            StartHost();
            // Kept to be put back in finally, since Settings.Current is shared with later tests.
            var elsHostname = Settings.Current.ElsHostname;
            // The ELS server and the moderated device it lists are one https server here; the
            // device refuses a login without its password.
            using var room = new HttpsDevice(443, (line, headers) =>
            {
                var path = line.Split(' ')[1];
                if (path == "/www/public/.settings/settings.json")
                    return (HttpStatusCode.OK, "{\"/avc/confirm_code\":{\"mode\":\"els_pin\"},\"/els/server\":{\"name\":\"127.0.0.1\",\"client_properties\":{\"plus_display\":true}},\"/avc/access\":{\"mode\":\"moderated\",\"current_mode\":\"moderated\"},"
                        + "\"/network/interfaces/eth0\":{\"ip_address\":\"127.0.0.1\",\"mac_address\":\"00:05:A6:12:34:56\"},\"/unit/name\":\"room-1\",\"/unit/version\":{\"filesystems/running\":\"1.5.0.20\"},\"/standby_screen\":{\"presentation_mode\":\"disabled\"}}");
                if (path == "/api/els/resource/els/server/devices?filter_by=code&filter_by_value=1234")
                    return (HttpStatusCode.OK, "{\"devices\":[{\"hostname\":\"room-1\",\"ip_addr_a\":\"127.0.0.1\",\"ip_addr_b\":\"0.0.0.0\",\"mac_addr_a\":\"00:05:A6:12:34:56\",\"mac_addr_b\":\"00:00:00:00:00:00\",\"lan_a_up\":true,\"lan_b_up\":false}]}");
                return (path.StartsWith("/api/els") ? HttpStatusCode.NotFound : HttpStatusCode.Unauthorized, null);
            });
            try
            {
                // The settings file names the ELS server (as a PIN-confirmed device's settings set it).
                Settings.Current.ElsHostname = "127.0.0.1";
                Application app = null;
                TestPlatformServices.OnMainThread(() => app = TestPlatformServices.NewApp());
                TestPlatformServices.OnMainThread(() => ((IPageController)app.MainPage).SendAppearing());

                WaitFor(() => RootPage(app) is ELSPinPage);
                var pinPage = RootPage(app);
                // Presses, on the main thread, the first keypad button whose text is each digit in
                // turn.
                void Type(string code) => TestPlatformServices.OnMainThread(() =>
                {
                    foreach (var digit in code.Select(c => c.ToString()))
                        ((IButtonController)Tree(pinPage).OfType<Button>().First(b => b.Text == digit)).SendClicked();
                });
                TestPlatformServices.OnMainThread(() => ((IPageController)app.MainPage).SendAppearing());

                // No device is listed under 5678: the INVALID CODE toast, and the keypad is cleared.
                Type("5678");
                WaitFor(() => PopupNavigation.Instance.PopupStack.Any(p => Texts(p).Contains("INVALID CODE")));
                // The keypad is cleared once no label shows the first typed digit.
                WaitFor(() => !Texts(pinPage).Contains("5"));
                Type("1234");

                // The listed device is found and, being moderated, asks for credentials: the role page.
                WaitFor(() => app.MainPage.Navigation.NavigationStack.Last() is ELSRolePage);
                Assert.Contains("GET /api/els/resource/els/server/devices?filter_by=code&filter_by_value=1234 HTTP/1.1", room.Requests);
                // The device taken from the list becomes the ELS service's active device.
                Assert.Equal("room-1", Locator.Current.ElsConnectService.GetActiveDevice().Model.HostName);

                // The connection is lost there: the page says so, and a new start screen follows.
                var alerts = LostConnectionAlerts(app.MainPage.Navigation.NavigationStack.Last());
                // Exactly one alert, with this title and message.
                Assert.Equal(new[] { "Lost Connection: You have been disconnected from the ShareLink Pro device." }, alerts);
                // The PIN page is no longer the root once the new start screen is shown.
                WaitFor(() => RootPage(app) != pinPage);
            }
            finally
            {
                Settings.Current.ElsHostname = elsHostname;
            }
        }

        [Fact]
        public void The_ELS_device_list_gives_an_entry_for_each_link_that_is_up_under_that_links_address()
        {
            StartHost();
            var data = Sharelink.Data.Abstractions.Model.ElsData.FromJson("{\"devices\":["
                + "{\"hostname\":\"room-1\",\"ip_addr_a\":\"127.0.0.1\",\"ip_addr_b\":\"127.0.1.1\",\"mac_addr_a\":\"00:05:A6:00:00:01\",\"mac_addr_b\":\"00:05:A6:00:00:02\",\"lan_a_up\":true,\"lan_b_up\":true},"
                + "{\"hostname\":\"room-2\",\"ip_addr_a\":\"127.0.0.2\",\"ip_addr_b\":\"127.0.1.2\",\"mac_addr_a\":\"00:05:A6:00:00:03\",\"mac_addr_b\":\"00:05:A6:00:00:04\",\"lan_a_up\":false,\"lan_b_up\":true}]}");

            // Each listed entry is shown as "host IP MAC" to compare order and content.
            var listed = Locator.Current.ElsService.FromElsData(data).Select(d => $"{d.Model.HostName} {d.Model.IPAddress} {d.Model.MacAddress}");

            // Devices keep their order and each link that is up gives one entry, link a before
            // link b: room-1 has both up and gives two, room-2 only b and gives one.
            Assert.Equal(new[] { "room-1 127.0.0.1 00:05:A6:00:00:01", "room-1 127.0.1.1 00:05:A6:00:00:02", "room-2 127.0.1.2 00:05:A6:00:00:04" }, listed);
        }

        [Fact]
        public void A_devices_login_settings_list_what_is_remembered_and_clearing_them_forgets_it_with_a_toast()
        {
            var discovery = StartHost();
            var device = Discover(discovery);
            // Remembered at a connect through the password and role pages.
            device.Credentials.Password = "secret";
            device.Credentials.RememberPassword = true;
            device.Credentials.Role = Role.Moderator;
            device.Credentials.RememberRole = true;
            // Adds the device with its remembered role and password to the login history, as a
            // connect would.
            TestPlatformServices.OnMainThread(() => discovery.AddSingleDeviceToRememberMeHistoryCommand.Execute(device));
            Settle();

            // MORE → Login Settings.
            LoginSettingsForDevicePage page = null;
            TestPlatformServices.OnMainThread(() =>
            {
                // The page needs an Application; this test makes one only when no earlier test
                // has.
                if (Application.Current == null)
                    Application.Current = new Application();
                page = new LoginSettingsForDevicePage(device, true);
            });
            // Rows as "type value"; the password shows masked, not as typed.
            var rows = Tree(page).OfType<ListView>().Single().ItemsSource.Cast<CredentialsSavedValues>().Select(v => v.ParameterType + " " + v.ParameterValue);
            Assert.Equal(new[] { "Role Moderator", "Password ****" }, rows);

            // Pressed on the main thread as a tap would be; Settle lets the saving and the toast
            // run.
            TestPlatformServices.OnMainThread(() => ((IButtonController)Tree(page).OfType<Button>().Single(b => b.Text == "Clear Login Settings")).SendClicked());
            Settle();

            Assert.False(device.Credentials.ShouldRemember);
            Assert.Empty(discovery.RememberMeHistory);
            // The saved history becomes an empty JSON array, not an empty string.
            Assert.Equal("[]", Settings.Current.RememberMeHistory);
            Assert.Contains("No role selection, password, or code saved for this device", Texts(page));
            WaitFor(() => PopupNavigation.Instance.PopupStack.Any(p => Texts(p).Contains("Removed login settings for room-1")));
        }

        [Fact]
        public void The_user_name_typed_on_the_profile_page_is_cut_to_16_trimmed_and_saved_when_the_page_closes()
        {
            StartHost();
            // Menu → Edit Profile → Username.
            PopupUsernamePage page = null;
            TestPlatformServices.OnMainThread(() =>
            {
                page = new PopupUsernamePage(Locator.Current.Login, true);
                ((IPageController)page).SendAppearing();
                // The text is 22 characters with its leading space; the first 16 are " Presenter
                // of Ro", and trimming leaves "Presenter of Ro". Trimming first would give
                // "Presenter of Roo", so the order matters.
                Tree(page).OfType<Entry>().Single().Text = " Presenter of Room 101";
            });

            // The name is saved when the page disappears, not as it is typed.
            TestPlatformServices.OnMainThread(() => ((IPageController)page).SendDisappearing());
            Settle();

            Assert.Equal("Presenter of Ro", Settings.Current.UserName);
        }
    }
}
