/*
 * Checks the device layer against the Forms host that TestPlatformServices.Use sets up with a
 * runtime platform and an idiom. Each test sets the host first and then reads through CrossDevice,
 * CrossDeviceInfo or ViewExtensions. So every result depends only on that host setting: the
 * platform mapping, the four-way size choice, named font sizes and main-thread invocation. The
 * "Forms host" collection keeps these tests from running in parallel with the other tests that
 * share the host.
 */
using Lanterex.Forms.Controls;
using Lanterex.Platform;
using Xamarin.Forms;
using Xunit;
using DevicePlatform = Lanterex.Platform.Abstractions.Platform;
using ImageButton = Lanterex.Forms.Controls.ImageButton;
using ViewExtensions = Lanterex.Forms.ViewExtensions;

namespace Sharelink.Tests
{
    [Collection("Forms host")]
    public class DeviceLayerTests
    {
        /// <summary>
        /// WPF maps to WindowsClassic, and GTK, which has no matching row of its own here, maps to
        /// Unknown.
        /// </summary>
        [Theory]
        [InlineData("Android", DevicePlatform.Android)]
        [InlineData("iOS", DevicePlatform.iOS)]
        [InlineData("UWP", DevicePlatform.UWP)]
        [InlineData("macOS", DevicePlatform.MacOS)]
        [InlineData("WPF", DevicePlatform.WindowsClassic)]
        [InlineData("GTK", DevicePlatform.Unknown)]
        public void The_platform_is_the_one_the_Forms_host_reports(string runtimePlatform, DevicePlatform expected)
        {
            TestPlatformServices.Use(runtimePlatform, TargetIdiom.Phone);

            Assert.Equal(expected, CrossDevice.Current.Info.Platform);
            Assert.Equal(expected, CrossDeviceInfo.Current.Platform);
        }

        [Theory]
        [InlineData("iOS", TargetIdiom.Tablet, 1)]
        [InlineData("Android", TargetIdiom.Tablet, 2)]
        [InlineData("iOS", TargetIdiom.Phone, 3)]
        [InlineData("Android", TargetIdiom.Phone, 4)]
        [InlineData("UWP", TargetIdiom.Desktop, 4)]
        public void A_size_is_picked_by_tablet_or_phone_and_by_iOS_or_other(string runtimePlatform, TargetIdiom idiom, int expected)
        {
            TestPlatformServices.Use(runtimePlatform, idiom);

            // An iOS tablet gives ipad (1), an Android tablet droidTablet (2) and an iOS phone ios
            // (3); every other case, including a UWP desktop, falls through to droidPhone (4).
            Assert.Equal(expected, ViewExtensions.ResolveSize(ipad: 1, droidTablet: 2, ios: 3, droidPhone: 4));
        }

        [Theory]
        [InlineData(TargetIdiom.Phone, 12)]
        [InlineData(TargetIdiom.Tablet, 16)]
        public void A_named_font_size_for_the_device_class_becomes_the_hosts_size_of_that_name(TargetIdiom idiom, double expected)
        {
            TestPlatformServices.Use(Device.Android, idiom);
            TestPlatformServices.OnMainThread(() =>
            {
                var button = new ImageButton();

                // As the device tab sizes its disconnect buttons: Medium on tablets, Small on phones.
                ViewExtensions.SetValue(button, ImageButton.FontSizeProperty, new PlatformSizeFactor<NamedSize>(NamedSize.Medium, NamedSize.Medium, NamedSize.Small, NamedSize.Small));

                // 12 and 16 are the Android host's sizes for Small and Medium, so FontSize holds a
                // resolved number rather than the named size.
                Assert.Equal(expected, button.FontSize);
            });
        }

        [Fact]
        public void InvokeOnMainThread_runs_the_action_on_the_main_thread_before_it_returns()
        {
            TestPlatformServices.Use(Device.Android, TargetIdiom.Phone);
            bool ranOnMainThread = false, nestedRan = false;

            CrossDevice.Current.InvokeOnMainThread(() =>
            {
                ranOnMainThread = !Device.IsInvokeRequired;
                // Already on the main thread: it runs in place instead of waiting for itself.
                CrossDevice.Current.InvokeOnMainThread(() => nestedRan = true);
            });

            // Both flags are already set when the outer call returns, so InvokeOnMainThread waits
            // for the action instead of queuing it.
            Assert.True(ranOnMainThread);
            Assert.True(nestedRan);
        }
    }
}
