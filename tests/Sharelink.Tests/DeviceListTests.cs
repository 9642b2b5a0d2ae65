using System;
using System.Linq;
using System.Windows.Input;
using Lanterex.IOC;
using Lanterex.Platform.Abstractions;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Data.Abstractions.Extensions;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.Services;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Plugin.Utility;
using Xamarin.Forms;
using Xunit;
using static Sharelink.Tests.DiscoveryJobsTests;

namespace Sharelink.Tests
{
    /// <summary>
    /// The device list of the discovery page (DiscoveryViewModelBase) and the MORE/REMOVE menu
    /// actions of a card (DiscoveredDeviceViewModel), with the lists kept in Settings.
    /// </summary>
    [Collection("Forms host")]
    public class DeviceListTests
    {
        /// <summary>
        /// Starts the app's view models as MainActivity and SharelinkApp do (resolver, Locator.Init),
        /// once per process, and empties the saved lists and the discovery view model's groups.
        /// </summary>
        static IDiscoveryViewModel StartWithNoSavedDevices()
        {
            TestPlatformServices.StartAndroidHost(() =>
            {
                Locator.Current.Init();
            });

            Settings.Current.AllDevices = string.Empty;
            Settings.Current.RememberMeHistory = string.Empty;
            Settings.Current.DefaultDevice = string.Empty;
            Load();
            var discovery = Locator.Current.Discovery;
            discovery.MyDiscoveredDevices.Clear();
            return discovery;
        }

        /// <summary>
        /// Loads the saved lists as the app does at start, while it is still loading.
        /// </summary>
        static void Load()
        {
            Locator.Current.IsXamarinFormsAppLoading = true;
            TestPlatformServices.OnMainThread(() => Locator.Current.Discovery.LoadSettings());
            Locator.Current.IsXamarinFormsAppLoading = false;
            Settle();
        }

        /// <summary>
        /// Lets the main thread run what the list queued on it (and what that queued in turn).
        /// </summary>
        /// <summary>
        /// A device answering discovery, handed to the list as the discovery view model does.
        /// </summary>
        static IDiscoveredDeviceViewModel Discover(IDiscoveryViewModel discovery, string mac, string hostName)
        {
            var model = new DiscoveredDevice { MacAddress = mac, IPAddress = "127.0.0.1", HostName = hostName, ConnectionCount = "0" };
            var device = CrossUtility.Current.AddDeviceOnUIThread(discovery, new DiscoveredEventArgs(model));
            Settle();
            return device;
        }

        /// <summary>
        /// A row of the MORE/REMOVE menu tapped: its command runs on the main thread.
        /// </summary>
        static void Tap(ICommand command)
        {
            TestPlatformServices.OnMainThread(() => command.Execute(null));
            Settle();
        }

        static string NewMac() => string.Join(":", Guid.NewGuid().ToByteArray().Take(6).Select(b => b.ToString("X2")));

        [Fact]
        public void A_discovered_device_set_as_favourite_and_default_is_saved_and_every_load_gives_it_back()
        {
            var discovery = StartWithNoSavedDevices();
            var mac = NewMac();

            var device = Discover(discovery, mac, "room-101");

            Assert.Contains(discovery.AllDevices, d => d.Model.MacAddress == mac);
            Assert.True(device.Relationship.Has(DiscoveryRelationshipFlags.Discovered));
            Assert.False(device.IsFavoriteDevice);

            // MORE → Set as Favorite, then MORE → Make as Default.
            Tap(device.SetFavoriteCommand);
            Assert.True(device.IsFavoriteDevice);
            Assert.Contains(discovery.MyFavoriteDevices, d => d.Model.MacAddress == mac);

            Tap(device.SetDefaultCommand);
            Assert.True(device.IsDefaultDevice);
            Assert.Same(device, discovery.DefaultDevice);
            Assert.Contains(mac, Settings.Current.DefaultDevice);
            Assert.Contains(mac, Settings.Current.AllDevices);

            // Loaded at start, then again later (when the app is no longer loading, a load saves
            // as it goes): both give the same favourite and default, read back from Settings.
            for (var load = 0; load < 2; load++)
            {
                if (load == 0)
                {
                    Load();
                }
                else
                {
                    TestPlatformServices.OnMainThread(() => discovery.LoadSettings());
                    Settle();
                }

                var favourite = Assert.Single(discovery.MyFavoriteDevices, d => d.Model.MacAddress == mac);
                Assert.NotSame(device, favourite);
                Assert.True(favourite.IsFavoriteDevice);
                Assert.Equal(mac, discovery.DefaultDevice?.Model.MacAddress);
                Assert.True(discovery.DefaultDevice.IsDefaultDevice);
                Assert.Contains(discovery.AllDevices, d => d.Model.MacAddress == mac);
            }

            // After a restart the saved favourite is seen again: the new card is a favourite too,
            // and the saved one becomes connectable.
            var restarted = CrossUtility.Current.CreateDiscoveryViewModel(new DiscoveryService());
            Locator.Current.IsXamarinFormsAppLoading = true;
            TestPlatformServices.OnMainThread(() => restarted.LoadSettings());
            Locator.Current.IsXamarinFormsAppLoading = false;
            var saved = Assert.Single(restarted.MyFavoriteDevices, d => d.Model.MacAddress == mac);
            Assert.False(saved.CanConnect);
            // Loading at start writes nothing back over the saved lists.
            Assert.Contains(mac, Settings.Current.AllDevices);

            var seenAgain = Discover(restarted, mac, "room-101");

            Assert.True(seenAgain.IsFavoriteDevice);
            Assert.True(saved.CanConnect);
        }

        [Fact]
        public void Remove_from_list_drops_the_device_from_every_list_and_from_Settings_with_its_default()
        {
            var discovery = StartWithNoSavedDevices();
            var mac = NewMac();
            var other = NewMac();
            var device = Discover(discovery, mac, "room-201");
            Tap(Discover(discovery, other, "room-202").SetFavoriteCommand);
            Tap(device.SetFavoriteCommand);
            Tap(device.SetDefaultCommand);

            // REMOVE on the card.
            Tap(device.DeleteCommand);

            Assert.DoesNotContain(discovery.AllDevices, d => d.Model.MacAddress == mac);
            Assert.DoesNotContain(discovery.MyFavoriteDevices, d => d.Model.MacAddress == mac);
            Assert.Null(discovery.DefaultDevice);
            Assert.Equal(string.Empty, Settings.Current.DefaultDevice);
            Assert.DoesNotContain(mac, Settings.Current.AllDevices);

            // Kept out after a load; the other favourite stays.
            Load();
            Assert.DoesNotContain(discovery.AllDevices, d => d.Model.MacAddress == mac);
            Assert.DoesNotContain(discovery.MyFavoriteDevices, d => d.Model.MacAddress == mac);
            Assert.Contains(discovery.MyFavoriteDevices, d => d.Model.MacAddress == other);
            Assert.Null(discovery.DefaultDevice);

            // A card offers REMOVE for a device added by hand only, also in a cell reused for
            // another device.
            var manual = Discover(discovery, NewMac(), "room-203");
            manual.Relationship |= DiscoveryRelationshipFlags.Manual;
            TestPlatformServices.OnMainThread(() =>
            {
                if (Application.Current == null)
                    Application.Current = new Application();
                var cell = new Sharelink.Infrastructure.Views.DiscoveryCardViewCell { BindingContext = manual };
                Assert.Equal(new[] { "MORE", "REMOVE" }, cell.ContextActions.Select(a => a.Text));
                cell.BindingContext = discovery.AllDevices.Single(d => d.Model.MacAddress == other);
                Assert.Equal(new[] { "MORE" }, cell.ContextActions.Select(a => a.Text));
            });
        }
    }
}
