/*
 * Static helpers wrap Xamarin.Forms page navigation and the Rg popup extensions. The push and
 * main-page methods share one static flag. While one of them is awaiting, any other guarded call
 * returns at once without navigating, and a finally block clears the flag. Modal pops and popup
 * helpers ignore the flag, and the popup helpers swallow every exception. Overloads without an
 * INavigation use Application.Current.MainPage.Navigation, read at call time.
 */
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Sharelink.Data.Abstractions;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views;
using Sharelink.Infrastructure.Views.Controls;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Toolkit.Services
{
    public static class NavigationService
    {
        /// <summary>
        /// Reset also when an awaited navigation throws, so a failed change does not block later
        /// guarded calls.
        /// </summary>
        static bool navigating;

        public static async Task PushAsync(INavigation navigation, Page page, bool animated = true)
        {
            // A call made during another guarded navigation is dropped silently, so two quick taps
            // push the page once and the caller cannot tell it was skipped.
            if (navigating)
                return;

            navigating = true;
            try
            {
                await navigation.PushAsync(page, animated);
            }
            finally
            {
                // Clearing the flag in finally keeps a thrown push from blocking every later
                // guarded call.
                navigating = false;
            }
        }

        public static async Task PushModalAsync(INavigation navigation, Page page, bool animate = true)
        {
            if (navigating)
                return;

            navigating = true;
            try
            {
                await navigation.PushModalAsync(page, animate);
            }
            finally
            {
                navigating = false;
            }
        }

        public async static Task PushModalAsync(Page page, bool animate = true)
        {
            if (navigating)
                return;

            navigating = true;
            try
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(page, animate);
            }
            finally
            {
                navigating = false;
            }
        }

        public static async Task PopModalAsync(INavigation navigation, bool animate = true)
        {
            // An empty modal stack makes this a no-op instead of asking the navigation to pop
            // nothing.
            if (navigation.ModalStack.Count > 0)
                await navigation.PopModalAsync(animate);
        }

        /// <summary>
        /// With pop2Root true the stack of the given navigation is popped to its root; with false
        /// only its top page is popped.
        /// </summary>
        public async static Task SetMainPage(INavigation navigation, Page newPage, bool animate = true, bool pop2Root = true)
        {
            if (navigating)
                return;

            navigating = true;
            try
            {
                // The main page is swapped first, so the pop below acts on the navigation that was
                // passed in, not on the new page's.
                Application.Current.MainPage = newPage;

                // Credentials are cleared only when the new page is an AppNavigationPage currently
                // showing DiscoveryPage2; any other page yields null and the test fails.
                if ((newPage as AppNavigationPage)?.CurrentPage is DiscoveryPage2)
                    NavigationService.ClearNonRemeberedCredentials();

                if (pop2Root)
                {
                    // Failures from popping to root are ignored.
                    try
                    {
                        // Unlike this call, an exception from PopAsync in the else branch reaches
                        // the caller, though finally still clears the flag.
                        await navigation.PopToRootAsync(animate);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                    await navigation.PopAsync(animate);
            }
            finally
            {
                navigating = false;
            }
        }

        private static void ClearNonRemeberedCredentials()
        {
            // With no connected device there is nothing to clear, so the method returns.
            var device = Locator.Current.ConnectDeviceService.Device;

            if (device is null)
                return;

            // Each field is reset only when its remember option is off; for example RememberRole
            // false sets Role to None, while true keeps it.
            if (!device?.Credentials.RememberRole ?? false)
                device.Credentials.Role = Data.Abstractions.Enums.Role.None;

            // Password and access code are cleared independently, so remembering one does not keep
            // the other.
            if (!device?.Credentials.RememberPassword ?? false)
                device.Credentials.Password = "";

            if (!device?.Credentials.RememberAccesscode ?? false)
                device.Credentials.AccessCode = "";
        }

        public static async Task PopAllPopupAsync(bool animate = true)
        {
            await NavigationService.PopAllPopupAsync(Application.Current.MainPage.Navigation, animate);
        }

        public static async Task PopAllPopupAsync(INavigation navigation, bool animate = true)
        {
            try
            {
                // Both branches of the conditional yield animate, so every platform gets the
                // caller's value; any exception from the popup stack is swallowed.
                await navigation.PopAllPopupAsync(CrossDeviceInfo.Current.Platform == Platform.Android ? animate : animate);
            }
            catch (Exception)
            {
            }
        }

        public static async Task PopPopupAsync(bool animate = true)
        {
            await NavigationService.PopPopupAsync(Application.Current.MainPage.Navigation, animate);
        }

        public static async Task PopPopupAsync(INavigation navigation, bool animate = true)
        {
            try
            {
                await navigation.PopPopupAsync(CrossDeviceInfo.Current.Platform == Platform.Android ? animate : animate);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes one specific popup rather than the topmost, via the current main page's
        /// navigation.
        /// </summary>
        public static async Task RemovePopupPageAsync(PopupPage page, bool animate = true)
        {
            await NavigationService.RemovePopupPageAsync(Application.Current.MainPage.Navigation, page, animate);
        }

        public static async Task RemovePopupPageAsync(INavigation navigation, PopupPage page, bool animate = true)
        {
            try
            {
                await navigation.RemovePopupPageAsync(page, CrossDeviceInfo.Current.Platform == Platform.Android ? animate : animate);
            }
            catch (Exception)
            {
            }
        }

        public static async Task PushPopupAsync(PopupPage page, bool animate = true)
        {
            await NavigationService.PushPopupAsync(Application.Current.MainPage.Navigation, page, animate);
        }

        public static async Task PushPopupAsync(INavigation navigation, PopupPage page, bool animate = true)
        {
            try
            {
                // Not guarded by the navigating flag, so a popup can be pushed while a page push
                // is in progress; errors are ignored.
                await navigation.PushPopupAsync(page, CrossDeviceInfo.Current.Platform == Platform.Android ? animate : animate);
            }
            catch (Exception)
            {
            }
        }
    }
}
