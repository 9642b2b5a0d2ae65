using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using Lanterex.Communication.Udp.Portable;
using Lanterex.IOC;
using Lanterex.Platform.Abstractions;
using Rg.Plugins.Popup.Services;
using Sharelink.Data.Abstractions;
using Sharelink.Droid;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views;
using Sharelink.Plugin.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static Sharelink.Tests.ConnectJobsTests;

namespace Sharelink.Tests
{
    /// <summary>
    /// The About page's log sharing and the app's answer to Wi-Fi loss, sleep and resume.
    /// </summary>
    [Collection("Forms host")]
    public class AppJobsTests
    {
        static bool tickerSet;

        /// <summary>
        /// Animation ticks, as the platform sends them: every 16 ms on the main thread.
        /// </summary>
        class TestTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals()), null, 0, 16);

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// As Android and MainActivity before LoadApplication: the application context, the app
        /// resource (a placeholder), the resolver with the app's own decoder, the logging thread.
        /// </summary>
        static void StartHost()
        {
            TestPlatformServices.StartAndroidHost(() =>
            {
                if (!tickerSet)
                {
                    Ticker.SetDefault(new TestTicker());
                    tickerSet = true;
                }
                Resolver.Resolve<IDependencyContainer>().Register<i_a01>(_ => new a01(() => new byte[0]));
                LoggingHandlerThread.Initialize();
            });
        }

        [Fact]
        public void Sharing_the_logs_zips_the_log_folder_and_then_stops_at_the_hidden_encryptor()
        {
            StartHost();
            var archives = Path.Combine(Android.App.Application.Context.FilesDir.Path, "slp_log_arch");

            // What the About page's "Share Recent Data Logs" runs.
            Assert.Throws<NotSupportedException>(() => CrossUtility.Current.DebugLogger.SendLogZipArchive());

            var zip = Assert.Single(Directory.GetFiles(archives));
            try
            {
                Assert.EndsWith(".zip", zip);
                using (var archive = ZipFile.OpenRead(zip))
                {
                    Assert.Contains(archive.Entries, e => e.Name.StartsWith("SLP_Log_") && e.Length > 0);
                }
            }
            finally
            {
                File.Delete(zip);
            }
        }

        /// <summary>
        /// Whether the discovery service's socket is up and broadcasting.
        /// </summary>
        static bool Discovering()
        {
            var socket = (IUdpClient)Locator.Current.DiscoveryService.GetType().GetProperty("Socket", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Locator.Current.DiscoveryService);
            return socket != null && socket.IsBroadcasting;
        }

        /// <summary>
        /// The connectivity change the Essentials stand-in raises on the main thread, handed to
        /// whoever is subscribed now.
        /// </summary>
        static void ConnectivityChanges(NetworkAccess access, params ConnectionProfile[] profiles)
        {
            var subscribers = (EventHandler<ConnectivityChangedEventArgs>)typeof(Connectivity).GetField("changed", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.NotNull(subscribers);
            TestPlatformServices.OnMainThread(() => subscribers(null, new ConnectivityChangedEventArgs(access, profiles)));
        }

        [Fact]
        public void Wifi_loss_stops_discovery_with_the_OFFLINE_toast_and_its_return_and_a_resume_restart_it()
        {
            StartHost();
            Settings.Current.FirstRun = false;
            Settings.Current.DefaultDevice = string.Empty;

            // Started and shown as the platform does: the loading page routes to discovery, which starts.
            Application app = null;
            TestPlatformServices.OnMainThread(() => { app = TestPlatformServices.NewApp(); app.SendStart(); app.MainPage.SendAppearing(); });
            WaitFor(() => ((NavigationPage)app.MainPage).CurrentPage is DiscoveryPage2);
            TestPlatformServices.OnMainThread(() => app.MainPage.SendAppearing());
            try
            {
                WaitFor(Discovering);

                ConnectivityChanges(NetworkAccess.None);
                Assert.False(Discovering());
                var toast = Assert.IsType<PopupToastPage2>(PopupNavigation.Instance.PopupStack.Last());
                Assert.Contains(Tree(toast).OfType<Label>(), l => l.Text == "OFFLINE");

                ConnectivityChanges(NetworkAccess.Local, ConnectionProfile.WiFi);
                WaitFor(Discovering);

                TestPlatformServices.OnMainThread(() => app.SendSleep());
                Assert.False(Discovering());
                TestPlatformServices.OnMainThread(() => app.SendResume());
                WaitFor(Discovering);
            }
            finally
            {
                TestPlatformServices.OnMainThread(() => app.SendSleep());
                PopupNavigation.Instance.PopAllAsync(false).Wait();
            }
        }
    }
}
