/*
 * Provides the wizard step where the user types a hostname or IP address to add a device, and
 * connects to it. The grid, entry row and clear button are built lazily on first access and then
 * reused. SetBindingContext builds the content and ties the text entry to the credentials'
 * HostName. Submitting shows a busy popup and calls the connect service; on failure it checks the
 * hostname's format, shows a toast only for a malformed one, and removes the busy popup.
 * OnDisappearing resets attempts, tells the wizard it is done, sends a close message, and unbinds
 * and clears the entry and checkbox.
 */
using System;
using System.Collections.Generic;
using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Pages;
using Lanterex.Platform.Messaging;
using Sharelink.Infrastructure.Messages;
using Lanterex.Forms.Controls;
using Sharelink.Infrastructure.Model.Validation;

using Label = Xamarin.Forms.Label;
using ImageButton = Lanterex.Forms.Controls.ImageButton;
using CheckedChangedEventArgs = Sharelink.Infrastructure.Views.Controls.CheckedChangedEventArgs;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Wizard view for adding a device by address; it has no remember-me checkbox, and its checkbox
    /// is disabled whenever it becomes current.
    /// </summary>
    public class AuthenticateAddView : AuthenticateView
    {
        public AuthenticateAddView(AuthenticateWizardPage p) : base(p) { }

        #region static values - performance optimizations

        private Grid entryLayout;
        #endregion
        #region abstract implementation
        protected override int Index => 4;
        public override string RememberMeText => "Set as default";
        public override string PlaceholderText => "Enter Hostname or IP address";
        protected override bool HasCheckbox => false;
        /// <summary>
        /// Built once and cached in _view, so later reads return the same scroll wrapper and grid.
        /// </summary>
        protected override View View => _view ?? (_view = CreateView());

        View CreateView()
        {
            var gd = new Grid
            {
                Padding = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 20
            };
            // Row heights come from SharelinkApp.Size.GetSize with four candidate values; rows 0
            // and 3 hold no child, so they only add spacing around the error frame, entry and
            // buttons.
            gd.RowDefinitions.Add(new RowDefinition { Height = SharelinkApp.Size.GetSize<double>(new List<double> { 30, 30, 15, 15 }) });
            gd.RowDefinitions.Add(new RowDefinition { Height = SharelinkApp.Size.GetSize<double>(new List<double> { 70, 70, 55, 55 }) });
            gd.RowDefinitions.Add(new RowDefinition { Height = SharelinkApp.Size.GetSize<double>(new List<double> { 110, 110, 85, 85 }) });
            gd.RowDefinitions.Add(new RowDefinition { Height = 2 });
            gd.RowDefinitions.Add(new RowDefinition { Height = SharelinkApp.Size.GetSize<double>(new List<double> { 70, 70, 50, 50 }) });
            gd.Children.Add(ErrorFrame, 0, 1);
            gd.Children.Add(EntryLayout, 0, 2);
            gd.Children.Add(ButtonsLayout, 0, 4);
            // The grid is placed inside the inherited ScrollWrapper, and that wrapper, not the
            // grid, is what the view shows.
            ScrollWrapper.Content = gd;
            return ScrollWrapper;
        }

        ImageButton _clearTextButton;

        /// <summary>
        /// Created on first access. A click empties the entry and refocuses it, but only when there
        /// is text to clear.
        /// </summary>
        ImageButton ClearTextButton
        {
            get
            {
                if (_clearTextButton == null)
                {
                    _clearTextButton = new ImageButton
                    {
                        Text = string.Empty,
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.End,
                        WidthRequest = -1,
                        Image = ImageSource.FromFile("icn_clear_text.png"),
                        ImageHeightRequest = -1,
                        ImageWidthRequest = -1,
                    };

                    // On iOS only, a 4-unit bottom padding is added to the icon.
                    if (Device.RuntimePlatform == Device.iOS)
                        _clearTextButton.Padding = new Thickness(0, 0, 0, 4);

                    _clearTextButton.Clicked += (s, e) =>
                    {
                        if (!String.IsNullOrEmpty(TextView.Text))
                        {
                            TextView.Text = string.Empty;
                            TextView.Focus();
                        }
                    };
                }

                return _clearTextButton;
            }
        }

        /// <summary>
        /// A 2x2 grid: the text entry and the clear button share the first row, and the underline
        /// spans both columns in the second row.
        /// </summary>
        protected override Layout<View> EntryLayout
        {
            get
            {
                if (entryLayout == null)
                {
                    var columnSpacing = SharelinkApp.Size.GetSize<double>(new List<double> { 15, 15, 8, 8 });
                    entryLayout = new Grid
                    {
                        BackgroundColor = Color.Transparent,
                        Padding = DefaultPadding,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        RowSpacing = 5f,
                        ColumnSpacing = columnSpacing
                    };

                    entryLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                    entryLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    entryLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    entryLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = SharelinkApp.Size.GetSize<double>(new List<double> { 32, 32, 24, 24 }) });

                    entryLayout.Children.Add(TextView, 0, 0);
                    entryLayout.Children.Add(ClearTextButton, 1, 0);
                    entryLayout.Children.Add(Underline, 0, 2, 1, 2);

                    // Keeps the clear button as tall as the entry. It is subscribed only once
                    // because it sits inside the null check.
                    TextView.SizeChanged += (s, e) => ClearTextButton.HeightRequest = (s as BorderlessEntry).Height;
                }
                return entryLayout;
            }
        }

        /// <summary>
        /// Input is capped at LoginViewModel.MAX_HOSTNAME_LENGTH and is never masked.
        /// </summary>
        protected override BorderlessEntry InitializeTextEntry() => new BorderlessEntry(FontAttributes.None)
        {
            IsPassword = false,
            MaxLength = LoginViewModel.MAX_HOSTNAME_LENGTH
        };

        /// <summary>
        /// The clear button shows only while the entry has text, so "" or null hides it.
        /// </summary>
        protected override void OnTextEntryChanged(string text)
        {
            ClearTextButton.IsVisible = !String.IsNullOrEmpty(text);
        }
        internal override bool IsCurrentView
        {
            get => base.IsCurrentView;
            // Becoming current disables the checkbox. The error frame is hidden with opacity 0, so
            // it still takes its row's space.
            set
            {
                base.IsCurrentView = value;

                if (value)
                {
                    CheckBox.IsEnabled = false;
                    ErrorFrame.Opacity = 0;
                }
            }
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Intentionally empty because this view has no remember-me checkbox.
        /// </summary>
        protected override void OnRememberCheckboxChanged(object sender, CheckedChangedEventArgs e) { }

        /// <summary>
        /// The busy popup is pushed before connecting. This method removes it only on the failure
        /// path.
        /// </summary>
        protected override async void OnSubmitButtonClicked(object sender, EventArgs e)
        {
            //Start connecting indicator
            SharelinkApp.BusyPage = new PopupBusyIndicatorPage(ML as Sharelink.Plugin.Abstractions.ViewModelBase, null, "");
            await NavigationService.PushPopupAsync(SharelinkApp.BusyPage, true);

            var isValidIPDevice = false;

            // Connect returning false means the attempt failed, and only then is the hostname's
            // format checked.
            if (!await Locator.Current.ConnectDeviceService.Connect(ConnectWizardViewType.PAGE_ADD_DEVICE, Vm.Device))
            {
                IValidationRule rule = new IPv4OrIPv6OrHostnameRule();
                try
                {
                    // Any exception from the rule is swallowed and leaves isValidIPDevice false,
                    // which leads to the toast.
                    isValidIPDevice = rule.Validate(Vm.Device.Credentials.HostName, System.Globalization.CultureInfo.CurrentCulture);
                }
                catch (Exception) { }

                //Open toast stating we couldnt connect
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The toast appears only when the hostname fails the IPv4/IPv6/hostname rule.
                    // A well-formed address that could not be reached closes the busy popup
                    // without a toast here.
                    if (!isValidIPDevice)
                    {
                        var tpop = new PopupToastPage2("Please try again", Vm.Message);
                        await NavigationService.PushPopupAsync(tpop, true);
                    }
                    await NavigationService.RemovePopupPageAsync(SharelinkApp.BusyPage, true);
                });
            }
        }
        #endregion

        #region internal
        /// <summary>
        /// The first call creates Content. Later calls remove the existing text binding before
        /// rebinding, so only one binding stays on the entry.
        /// </summary>
        internal override void SetBindingContext(IDiscoveredDeviceViewModel d)
        {
            BindingContext = d.Credentials;
            if (Content == null)
                Content = View;
            else
                TextView.RemoveBinding(Entry.TextProperty);
            Vm = Locator.Current.ConnectDeviceService.ConnectWizardVM;
            // nameof yields just "HostName", so the path resolves against BindingContext, which is
            // d.Credentials, not Vm.
            TextView.SetBinding(Entry.TextProperty, nameof(Vm.Device.Credentials.HostName));
        }
        #endregion

        /// <summary>
        /// State is reset through OnDisappearing before the base cancel handler navigates back.
        /// </summary>
        protected override async void OnCancelButtonClicked(object sender, EventArgs e)
        {
            //Receover state
            await OnDisappearing();
            //Back
            base.OnCancelButtonClicked(sender, e);
        }

        /// <summary>
        /// Resets the attempt counter and closes the wizard's connect flow before clearing the UI.
        /// </summary>
        internal override async Task OnDisappearing()
        {
            ConnectAttempts = 0;

            //Post message saying this is done
            Locator.Current.ConnectDeviceService.ConnectWizardVM.DoneConnectWizard();

            CrossMessaging.Current.Send(new ClosePageMessage(), "CloseAddDevicePage");
            // The bindings are removed before the values are cleared. Because Entry.Text binds
            // two-way by default, clearing it while bound would write an empty HostName back to
            // the credentials.
            CheckBox.RemoveBinding(RememberMeCheckbox.CheckedProperty);
            CheckBox.Checked = false;
            TextView.RemoveBinding(Entry.TextProperty);
            TextView.Text = string.Empty;
            // Returns after a one-millisecond delay so the method has an awaitable body.
            await Task.Delay(1);
        }

        /// <summary>
        /// Nothing needs preparing on appearing; it only awaits a one-millisecond delay.
        /// </summary>
        internal override async Task OnAppearing() => await Task.Delay(1);
    }
}
