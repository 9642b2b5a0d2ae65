/*
 * Drives Forms views on the test host's main thread, as the app runs them, and reads the results
 * back on the test thread. Each test first starts the Android host, then builds pages or apps
 * inside OnMainThread and walks their visual tree with Tree, imported from ConnectJobsTests.
 * Settings.Current, Application.Current and the resolver are process-wide, so each test sets the
 * values it relies on and the "Forms host" collection runs the tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CarouselView.FormsPlugin.Abstractions;
using Lanterex.IOC;
using Lanterex.Platform.Abstractions;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views;
using Sharelink.Infrastructure.Views.Onboarding;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static Sharelink.Tests.ConnectJobsTests;

namespace Sharelink.Tests
{
    /// <summary>
    /// The views as the jobs run them: SharelinkApp's first page and the first-run walkthrough, a
    /// licence page with its asset, a discovery card taking its device's answers.
    /// </summary>
    [Collection("Forms host")]
    public class ViewsTests
    {
        /// <summary>
        /// Casts MainPage to NavigationPage, so an app whose main page is anything else throws
        /// InvalidCastException here.
        /// </summary>
        static Page RootPage(Application app) => ((NavigationPage)app.MainPage).RootPage;

        [Fact]
        public void The_first_start_shows_the_walkthrough_and_its_DONE_saves_the_name_so_the_next_start_skips_it()
        {
            TestPlatformServices.StartAndroidHost();
            // FirstRun and DefaultDevice persist in the shared settings file, so they are reset
            // before the app is built.
            Settings.Current.FirstRun = true;
            Settings.Current.DefaultDevice = string.Empty;

            Application first = null;
            // The app is built on the main thread and handed out through a captured local for the
            // assertions below.
            TestPlatformServices.OnMainThread(() => first = TestPlatformServices.NewApp());
            var onboarding = Assert.IsType<OnboardingPage>(RootPage(first));

            TestPlatformServices.OnMainThread(() =>
            {
                // The last walkthrough page holds the profile name and DONE.
                var carousel = Tree(onboarding).OfType<CarouselViewControl>().Single();
                // Moves to the last index: with four items, Position becomes 3.
                carousel.Position = carousel.ItemsSource.Cast<object>().Count() - 1;
                // Single throws unless the carousel holds exactly one Entry.
                Tree(carousel).OfType<Entry>().Single().Text = "Room Guest";
                var done = Tree(carousel).OfType<Button>().Single(b => b.Text == "DONE");
                ((IButtonController)done).SendClicked();
            });

            // OnMainThread has returned, so the click handler has already run and its saved values
            // can be read.
            Assert.False(Settings.Current.FirstRun);
            Assert.Equal("Room Guest", Settings.Current.UserName);
            // No ELS host answers here, so the walkthrough ends on discovery.
            var deadline = DateTime.UtcNow.AddSeconds(30);
            // The switch to discovery happens after the click returns, so the root page is polled
            // every 50 ms for up to 30 seconds.
            while (!(RootPage(first) is DiscoveryPage2) && DateTime.UtcNow < deadline)
                Thread.Sleep(50);
            Assert.IsType<DiscoveryPage2>(RootPage(first));

            Application second = null;
            TestPlatformServices.OnMainThread(() => second = TestPlatformServices.NewApp());
            // The second app reads the FirstRun value that DONE saved.
            Assert.IsNotType<OnboardingPage>(RootPage(second));
        }

        [Fact]
        public void A_licence_page_shows_its_title_over_the_text_of_its_asset()
        {
            TestPlatformServices.StartAndroidHost();
            // The current activity is process-wide, so it is set only when no earlier test has set
            // one.
            if (global::Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity == null)
                global::Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = new Android.App.Activity();

            TestPlatformServices.OnMainThread(() =>
            {
                var page = new LicensePageNewtonsoft();
                var texts = Tree(page).OfType<Label>().Where(l => l.FormattedText != null).Select(l => l.FormattedText.ToString()).ToList();

                // The labels are compared in tree order, so the title must come before the licence
                // text.
                Assert.Equal(new[] { "Newtonsoft.Json Copyright (MIT License) (c) 2007 Chris Poe\n\n", "MIT License\nSPDX-License-Identifier: MIT\n" }, texts);
            });
        }

        [Fact]
        public void A_push_that_fails_does_not_hold_back_the_next_one()
        {
            TestPlatformServices.StartAndroidHost();
            var page = new ContentPage();
            // The stack starts with one root page, so the two successful pushes bring it to 3, and
            // the failed push must add nothing.
            var navigation = new NavigationPage(new ContentPage()).Navigation;
            // The awaits continue on the main thread through its synchronization context, while
            // GetResult blocks the test thread and rethrows any failure.
            Device.InvokeOnMainThreadAsync(async () =>
            {
                await NavigationService.PushAsync(navigation, page);
                // The page is already in the stack.
                await Assert.ThrowsAsync<InvalidOperationException>(() => NavigationService.PushAsync(navigation, page));
                await NavigationService.PushAsync(navigation, new ContentPage());
            }).GetAwaiter().GetResult();
            Assert.Equal(3, navigation.NavigationStack.Count);
        }

        [Fact]
        public void A_discovery_card_shows_its_device_and_takes_updates_for_that_device_only()
        {
            TestPlatformServices.StartAndroidHost();
            var card = (DiscoveryCardContentView)null;
            var device = new DiscoveredDevice { MacAddress = "02:00:00:00:00:01", IPAddress = "127.0.0.1", HostName = "room-1", ConnectionCount = "0" };
            var vm = new DiscoveredDeviceViewModel(device);
            // Reads card when it is called, not when it is declared, so it sees the card built
            // below.
            Func<string[]> texts = () => Tree(card).OfType<Label>().Where(l => l.IsVisible && !string.IsNullOrEmpty(l.Text)).Select(l => l.Text).ToArray();
            TestPlatformServices.OnMainThread(() =>
            {
                // An app from an earlier test is reused if one exists.
                if (Application.Current == null)
                    Application.Current = new Application();
                card = new DiscoveryCardContentView { BindingContext = vm };
            });
            Assert.Contains("room-1", texts());
            Assert.Contains("127.0.0.1", texts());

            // The device answers again with three users; another device's answer is not taken.
            device.ConnectionCount = "3";
            // Both updates are sent from the test thread: one for the card's own device and one
            // for another MAC address.
            card.OnDeviceUpdated(new DiscoveredDeviceMessage(vm, device));
            card.OnDeviceUpdated(new DiscoveredDeviceMessage(vm, new DiscoveredDevice { MacAddress = "02:00:00:00:00:02", IPAddress = "127.0.0.2", HostName = "room-2", ConnectionCount = "5" }));
            // The main-thread queue runs in order, so this empty action returns only after any
            // work the card posted to it has run.
            TestPlatformServices.OnMainThread(() => { });

            var shown = texts();
            Assert.Contains("3", shown);
            Assert.DoesNotContain("room-2", shown);
            Assert.DoesNotContain("5", shown);
        }
    }
}
