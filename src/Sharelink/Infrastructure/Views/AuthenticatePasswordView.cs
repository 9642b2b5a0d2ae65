/*
 * The password step of a connect wizard: it builds a scrollable grid holding an error frame, a
 * masked entry and a button row, binds the checkbox and entry to password fields, and runs the
 * device connect on submit. Submit and cancel share two flags that block repeated clicks until a
 * failed connect, or the view becoming current again, clears them. Becoming current sets the
 * role-based placeholder and decides whether to clear the entry. Leaving resets attempts, ends the
 * wizard unless the device is connected or authenticated, and drops the bindings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Plugin.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    public class AuthenticatePasswordView : AuthenticateView
    {
        /// <summary>
        /// Shared guard for both buttons: whichever is clicked first sets its flag, and both stay
        /// blocked until a failed connect or setting IsCurrentView to true resets them.
        /// </summary>
        private bool IsSubmitButtonClicked = false, IsCancelButtonClicked = false;

        public AuthenticatePasswordView(AuthenticateWizardPage p)
            : base(p)
        {
        }

        protected override int Index
        {
            get
            {
                return 6;
            }
        }

        public override string RememberMeText
        {
            get
            {
                return "Remember Password";
            }
        }

        public override string PlaceholderText
        {
            get
            {
                return "Password";
            }
        }

        protected override View View
        {
            get
            {
                // The layout is built only once; rows 0 and 3 stay empty as spacers, and row 3 is
                // a fixed 2 units high.
                if (_view == null)
                {
                    //Content
                    _view = new Grid
                    {
                        RowSpacing = 20,
                        Padding = 0,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };
                    (_view as Grid).RowDefinitions.Add(new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 30, 30, 15, 15 }), GridUnitType.Absolute) });
                    (_view as Grid).RowDefinitions.Add(new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 70, 70, 55, 55 }), GridUnitType.Absolute) });
                    (_view as Grid).RowDefinitions.Add(new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 110, 110, 85, 85 }), GridUnitType.Absolute) });
                    (_view as Grid).RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Absolute) });
                    (_view as Grid).RowDefinitions.Add(new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 70, 70, 50, 50 }), GridUnitType.Absolute) });

                    (_view as Grid).Children.Add(ErrorFrame, 0, 1);
                    (_view as Grid).Children.Add(EntryLayout, 0, 2);
                    (_view as Grid).Children.Add(ButtonsLayout, 0, 4);

                    ScrollWrapper.Content = _view;
                    // Replacing _view with the wrapper keeps the null check false afterwards, so
                    // later reads return the same wrapper instead of rebuilding the grid.
                    _view = ScrollWrapper;
                }
                return _view;
            }
        }

        protected override Views.Controls.BorderlessEntry InitializeTextEntry()
        {
            // Input is masked and capped at the view model's maximum password length.
            return new Views.Controls.BorderlessPasswordEntry
            {
                IsPassword = true,
                MaxLength = LoginViewModel.MAX_PASSWORD_LENGTH
            };
        }

        internal override void SetBindingContext(IDiscoveredDeviceViewModel d)
        {
            base.SetBindingContext(d);

            // When content already exists, the old bindings are removed before the same properties
            // are bound again against the new context.
            if (Content != null)
            {
                CheckBox.RemoveBinding(RememberMeCheckbox.CheckedProperty);
                TextView.RemoveBinding(Entry.TextProperty);
                TextView.RemoveBinding(Entry.PlaceholderProperty);
            }
            CheckBox.SetBinding(RememberMeCheckbox.CheckedProperty, "RememberPassword");

            TextView.SetBinding(Entry.TextProperty, "Password");
            TextView.SetBinding(Entry.PlaceholderProperty, "PasswordPlaceholderText");
        }

        protected override void OnRememberCheckboxChanged(object sender, Views.Controls.CheckedChangedEventArgs e)
        {
            // Writes the choice straight to the credentials rather than relying on the checkbox
            // binding.
            ML.Credentials.RememberPassword = e.Checked;
        }

        protected override async void OnTextEntryChanged(string text)
        {
            // Only forwards to the base handler; nothing is awaited here.
            base.OnTextEntryChanged(text);
        }

        protected override async void OnSubmitButtonClicked(object sender, EventArgs e)
        {
            //block multiple clicks on submit and cancel
            if (IsSubmitButtonClicked || IsCancelButtonClicked) return;
            // The flag is set before the first await, so a second click while the busy popup is
            // being pushed returns early.
            IsSubmitButtonClicked = true;

            //Show page busy if submit button is clicked
            SharelinkApp.BusyPage = new PopupBusyIndicatorPage(ML as ViewModelBase);
            await NavigationService.PushPopupAsync(SharelinkApp.BusyPage);

            // On failure both flags are cleared so the user can retry; on success they stay set,
            // and further clicks are ignored until the view becomes current again.
            if (!await Locator.Current.ConnectDeviceService.Connect(ConnectWizardViewType.PAGE_PASSWORD, ML))
            {
                //unblock multiple clicks on submit and cancel
                IsSubmitButtonClicked = false;
                IsCancelButtonClicked = false;

                var connectAttempts = 0;
                // Any exception while reading the count leaves it at 0, which still lets the toast
                // show.
                try { connectAttempts = Locator.Current.ConnectDeviceService.ConnectWizardVM.ConnectAttempts; } catch (Exception) { }

                Device.BeginInvokeOnMainThread(async () =>
                {
                    TextView.Text = string.Empty;
                    // With 2 attempts the "INVALID PASSWORD" toast is pushed before the busy page
                    // is removed; with 3 or more only the busy page is removed.
                    if (connectAttempts < 3)
                        await NavigationService.PushPopupAsync(new PopupToastPage2("Please try again", "INVALID PASSWORD", allowClickOff: false));
                    // The busy popup is removed only in this failure path; the success path leaves
                    // it in place.
                    await NavigationService.RemovePopupPageAsync(SharelinkApp.BusyPage);
                });
            }
            else
                await HideError();
        }

        internal override bool IsCurrentView
        {
            get
            {
                return base.IsCurrentView;
            }
            set
            {
                base.IsCurrentView = value;
                if (value)
                {
                    var nameLabel = string.Empty;
                    // Admin and User modes prefix the role, so a role of "Admin" gives "Admin
                    // Password"; any other mode gives just "Password".
                    switch (ML.Model.AccessModeEnum)
                    {
                        case AccessMode.Admin:
                        case AccessMode.User: nameLabel = ML.Credentials.Role + " "; break;
                        default: break;
                    }
                    ML.Credentials.PasswordPlaceholderText = nameLabel + "Password";

                    //Clear text if disconnected,
                    //or if connected with remember checked and 0 attempts.
                    if (ML.ConnectStatus == ConnectStatus.Disconnected)
                        TextView.Text = string.Empty;
                    else if (ML.ConnectStatus == ConnectStatus.Connected && ML.Credentials.RememberPassword && ConnectAttempts == 0)
                        TextView.Text = string.Empty;
                    else if (!ML.Credentials.PasswordHasBeenClearedBecauseRoleHasNeverBeenSavedFlag)
                        HideError();

                    // The checkbox is synced from the credentials after the entry has been
                    // handled.
                    CheckBox.Checked = ML.Credentials.RememberPassword;

                    //unblock multiple clicks on submit and cancel
                    IsSubmitButtonClicked = false;
                    // Returning to this view re-enables both buttons, including after a successful
                    // submit.
                    IsCancelButtonClicked = false;
                }
                else
                    HideError();
            }
        }

        protected override async void OnCancelButtonClicked(object sender, EventArgs e)
        {
            //block multiple clicks on submit and cancel
            if (IsSubmitButtonClicked || IsCancelButtonClicked) return;
            IsCancelButtonClicked = true;

            // Cancel runs the same teardown as leaving the view before the base handling.
            await OnDisappearing();
            base.OnCancelButtonClicked(sender, e);
        }

        internal override async Task OnDisappearing()
        {
            //Clear attempt!
            ConnectAttempts = 0;
            // The wizard is finished only when the device is neither Connected nor Authenticated.
            if (Locator.Current.ConnectDeviceService.Device.ConnectStatus != ConnectStatus.Connected &&
                Locator.Current.ConnectDeviceService.Device.ConnectStatus != ConnectStatus.Authenticated)
                Locator.Current.ConnectDeviceService.ConnectWizardVM.DoneConnectWizard();

            CheckBox.RemoveBinding(RememberMeCheckbox.CheckedProperty);
            // The placeholder binding is kept; only the checkbox and text bindings are dropped.
            TextView.RemoveBinding(Entry.TextProperty);

            // Because the text binding is already gone, clearing the entry does not write an empty
            // value back to the bound Password.
            TextView.Text = string.Empty;

            await HideError();
            await Task.Delay(1);
        }

        internal override async Task OnAppearing()
        {
            // Nothing needs preparing on appearing; the method only yields briefly.
            await Task.Delay(1);
        }
    }
}
