/*
 * The password step of the connection wizard writes the typed password and the remember choice
 * straight into the active device's credentials. Submit shows a busy popup and awaits
 * ConnectService.ConnectAsync. On failure, the text is cleared, the popup is removed and the entry
 * is refocused; on success, this page leaves the popup in place. Status callbacks from the
 * connection choose what comes next: an invalid-password toast, a return to ELSPinPage once too
 * many attempts fail, or a push of ELSApprovalWaitPage when a moderator must approve. Each time
 * the page appears, the attempt count is reset and the entry is focused after a short delay.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Lanterex.Platform.Net;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Services;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Plugin.Utility;

using Xamarin.Essentials;
using Xamarin.Forms;

using CheckedChangedEventArgs = Sharelink.Infrastructure.Views.Controls.CheckedChangedEventArgs;

namespace Sharelink.Infrastructure.Views
{
    public class ELSPasswordPage : ELSWizardPage
    {
        public ELSPasswordPage():base()
        {
            
        }

        protected override string RememberMeText
        {
            get { return "Remember Password"; }
        }

        protected override string PlaceholderText
        {
            get 
            { 
                // If the credentials carry a role, its name is used unchanged. With Role.None the
                // text falls back to "PRESENTER", upper-cased. TitleText below follows the same
                // rule.
                if(ConnectService.GetActiveDevice().Credentials.Role != Role.None)
                {
                        return ConnectService.GetActiveDevice().Credentials.Role.ToString();
                }
                return Role.Presenter.ToString().ToUpper();

            }
        }

        protected override string TitleText
        {
            get
            { 
                if (ConnectService.GetActiveDevice().Credentials.Role != Role.None)
                {
                    return ConnectService.GetActiveDevice().Credentials.Role.ToString();
                }
                return Role.Presenter.ToString().ToUpper();
            }
        }

        protected override Grid BottomContent
        {
            get
            {
                if (this.bottomContent == default(Grid))
                {
                    // Row 0 holds the entry, row 1 stays empty as a gap, and row 2 holds the
                    // buttons. Each height is one of four candidates picked by
                    // SharelinkApp.Size.GetSize.
                    this.bottomContent = new Grid()
                    {
                        BackgroundColor = Color.Transparent,
                        Padding = new Thickness(0),
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        RowDefinitions =
                            {
                                new RowDefinition() { Height = new GridLength( SharelinkApp.Size.GetSize(new List<double>() { 110, 110, 85, 85 }), GridUnitType.Absolute) },    // Row 0
                                new RowDefinition() { Height = new GridLength( SharelinkApp.Size.GetSize(new List<double>() { 100, 100, 55, 55 }) , GridUnitType.Absolute) },    // Row 1
                                new RowDefinition() { Height = new GridLength( SharelinkApp.Size.GetSize(new List<double>() { 70, 70, 50, 50 }), GridUnitType.Absolute) },    // Row 2
                            }
                    };

                    // Contents
                    this.bottomContent.Children.Add(this.EntryLayout, 0, 0);
                    this.bottomContent.Children.Add(this.ButtonsLayout, 0, 2);
                }

                return this.bottomContent;
            }
        }

        /// <summary>
        /// A new RowDefinition is built on every read, unlike the cached bottom grid.
        /// </summary>
        protected override RowDefinition MiddleSpace
        { 
            get
            {
                return new RowDefinition()
                {
                    Height = new GridLength(SharelinkApp.Size.GetSize(new List<double>() { 135, 135, 115, 115 }), GridUnitType.Absolute)
                };
            }
        }

        /// <summary>
        /// The entry masks its input and caps it at LoginViewModel.MAX_PASSWORD_LENGTH characters.
        /// </summary>
        protected override BorderlessEntry InitializeTextEntry()
        {
            return new BorderlessPasswordEntry()
            {
                IsPassword = true,
                MaxLength = LoginViewModel.MAX_PASSWORD_LENGTH
            };
        }

        protected override View CreateView()
        {
            return this.MainContent;
        }

        protected override void OnRememberCheckboxChanged(object sender, CheckedChangedEventArgs e)
        {
            ConnectService.GetActiveDevice().Credentials.RememberPassword = e.Checked;
        }

        /// <summary>
        /// Every change is copied into the credentials, so they already hold the latest text when
        /// Submit calls ConnectAsync.
        /// </summary>
        protected override void OnTextEntryChanged(string text)
        {
            base.OnTextEntryChanged(text);
            ConnectService.GetActiveDevice().Credentials.Password = text;
        }

        protected override async void OnSubmitButtonClicked(object sender, EventArgs e)
        {
            // A new busy page is made on each submit and stored in SharelinkApp.BusyPage, where
            // other code can reach it. This method removes it only on a failed connect.
            SharelinkApp.BusyPage = new PopupBusyIndicatorPage(new MainViewModel(), null, string.Empty, string.Empty, null);

            await NavigationService.PushPopupAsync(SharelinkApp.BusyPage, true);

            // note: await since we will wait until we are connected before poping the Busy Popup page
            var isSuccessfullyConnected = await ConnectService.ConnectAsync(ConnectService.GetActiveDevice().Credentials);

            if (!isSuccessfullyConnected)
            {
                // Clearing the text also clears the stored password through OnTextEntryChanged.
                // The popup is then removed before focus returns to the entry.
                this.TextView.Text = string.Empty;
                await NavigationService.RemovePopupPageAsync(SharelinkApp.BusyPage, true);
                this.TextView.Focus();
            }
        }

        /// <summary>
        /// Callbacks may arrive off the UI thread, so all navigation is queued on the main thread
        /// and this handler returns without waiting for it.
        /// </summary>
        protected override void OnAuthenticationRequired(object sender, ICredentialExtendedEventArg e)
        {
            switch (e.ConnectStatus)
            {
                case WebSocketStatus.AuthenticationRequired:
                case WebSocketStatus.PasswordRequired:
                // A network open error is handled the same way as a wrong password.
                case WebSocketStatus.WSC_OPEN_NET_ERROR:
                    {
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            if (ConnectService.HasExceededConnectAttempts)
                            {
                                // Returning to the PIN page comes before the toast, so the toast
                                // is pushed after that navigation.
                                await this.PopToPage(typeof(ELSPinPage), typeof(ELSPasswordPage));

                                await NavigationService.PushPopupAsync(new PopupToastPage2("Connection has not been made for this device.", "Connection Unsuccessful".ToUpper(), false, null), true);
                            }
                            else
                            {
                                await NavigationService.PushPopupAsync(new PopupToastPage2("Please try again", "INVALID PASSWORD", false, null), true);

                            }
                        });
                    }
                    break;
                // Connecting and Timeout are ignored here, as is any status not listed.
                case WebSocketStatus.Connecting:
                case WebSocketStatus.Timeout:
                    break;
                case WebSocketStatus.NEEDS_LOGIN:
                // The wait page goes on this page's own navigation stack; its Cancel pops back to
                // ELSPinPage.
                case WebSocketStatus.ModeratorApprovalRequired:
                    {
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PushAsync(new ELSApprovalWaitPage());
                        });
                    }
                    break;
            }
        }

        protected override async void OnCancelButtonClicked(object sender, EventArgs e)
        {
            base.OnCancelButtonClicked(sender, e);
            await this.PopToPage(typeof(ELSPinPage), typeof(ELSPasswordPage));
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.TextView.Unfocus();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Resetting on every appearance gives the user a fresh set of attempts each time this
            // page is shown again.
            ConnectService.ResetConnectAttemptCount();

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Focus is set on the main thread 250 ms after appearing, not inside OnAppearing
                // itself.
                await Task.Delay(250);
                this.TextView.Focus();
            });
        }

    }
}
