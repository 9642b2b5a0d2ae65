/*
 * Shared base for login-settings pages. Its constructor calls the abstract SetVmTitle so that
 * every subclass sets the view model title. It also offers a gray separator line and a one-shot
 * toast helper.
 */
using System;
using Lanterex.Platform;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    public abstract class LoginSettingsPageBase<T> : ContentPageBase<T>
    {
        public LoginSettingsPageBase(T viewModel, bool isFromDiscoveryPage = false) : base(viewModel, isFromDiscoveryPage)
        {
            SetVmTitle();
        }

        protected abstract void SetVmTitle();

        protected virtual BoxView CreateLineSeparator()
        {
            return new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 6,
                BackgroundColor = Color.LightGray
            };
        }

        protected virtual void DisplaySuccessMessage(string message)
        {
            // Waits 0 seconds on Android and 0.25 seconds elsewhere. Returning false stops the
            // timer after one run, and the toast is shown on the main thread.
            Device.StartTimer(TimeSpan.FromSeconds(CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android ? 0.00 : 0.25), () =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await PopupClearedSettingsPageController.DisplayToastMessage(message);
                        });

                        return false;
                    });
        }
    }
}
