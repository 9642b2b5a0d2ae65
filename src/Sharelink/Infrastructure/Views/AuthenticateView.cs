/*
 * Abstract base for one step of a connect wizard that collects a single text value, such as a
 * password, for a discovered device. Each control is built lazily on first access and cached, so
 * the control tree is assembled only when a subclass's View reads the properties it needs.
 * SetBindingContext must run before the view is shown: it binds the device's credentials and
 * installs View as Content the first time. While shown, typing hides any error and enables
 * CONTINUE only for non-empty text, and pressing return runs the subclass's submit handler.
 * Setting IsCurrentView to true dismisses the busy popup and focuses the entry.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.ViewModels;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    public abstract class AuthenticateView : ContentView
    {
        /// <summary>
        /// Cached by ButtonsLayout; null until that getter first runs.
        /// </summary>
        Grid buttonsLayout;

        BoxView[] lines;
        /// <summary>
        /// Backing field for IsCurrentView; the property setter adds side effects that a direct
        /// write here would skip.
        /// </summary>
        bool _isCurrentView;

        Controls.RememberMeCheckbox _checkBox;
        Lanterex.Forms.Controls.ImageButton submitButton2;
        Controls.HyperlinkButton cancelButton;
        Controls.BorderFrame errorFrame;
        Controls.SharelinkLabel errorLabel;
        StackLayout entryLayout;
        Xamarin.Forms.BoxView entryLine;
        Controls.BorderlessEntry textEntry;
        ScrollView _scrollWrapper;

        protected View _view;

        protected AuthenticateWizardPage Page;
        protected IConnectWizardViewModel Vm;

        public abstract string RememberMeText { get; }
        public abstract string PlaceholderText { get; }

        /// <summary>
        /// Each row of PADDINGS becomes a left, top, right, bottom Thickness, and
        /// SharelinkApp.Size.GetSize chooses one of the four. Row 0, for example, gives
        /// Thickness(165,0,165,0), which pads horizontally only. The value is computed once per
        /// instance, so editing PADDINGS later does not change views that already exist.
        /// </summary>
        protected Thickness DefaultPadding = SharelinkApp.Size.GetSize(new Thickness(PADDINGS[0][0], PADDINGS[0][1], PADDINGS[0][2], PADDINGS[0][3]), new Thickness(PADDINGS[1][0], PADDINGS[1][1], PADDINGS[1][2], PADDINGS[1][3]), new Thickness(PADDINGS[2][0], PADDINGS[2][1], PADDINGS[2][2], PADDINGS[2][3]), new Thickness(PADDINGS[3][0], PADDINGS[3][1], PADDINGS[3][2], PADDINGS[3][3]));

        /// <summary>
        /// Keys 0 to 3 must all be present, each with four numbers, or building DefaultPadding
        /// throws while the view is being constructed.
        /// </summary>
        internal static Dictionary<int, List<double>> PADDINGS = new Dictionary<int, List<double>>()
        {
            { 0, new List<double>(){ 165,0,165,0} },
            { 1, new List<double>(){ 85,0,85,0} },
            { 2, new List<double>(){ 20,0,20,0} },
            { 3, new List<double>(){ 20,0,20,0} },
        };

        protected abstract int Index { get; }

        public AuthenticateView(AuthenticateWizardPage p)
        {
            Page = p;
        }

        protected abstract void OnSubmitButtonClicked(object sender, EventArgs e);

        protected abstract void OnRememberCheckboxChanged(object sender, Controls.CheckedChangedEventArgs e);

        /// <summary>
        /// Setting false only stores the flag. Setting true queues work on the main thread: await
        /// removal of the busy popup, focus the entry, then hide the error frame only if the label
        /// text is empty. A message set by ShowError therefore stays on screen when the step
        /// becomes current again.
        /// </summary>
        internal virtual bool IsCurrentView
        {
            get
            {
                return _isCurrentView;
            }
            set
            {
                _isCurrentView = value;
                if (value)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (SharelinkApp.BusyPage is not null)
                        {
                            await Toolkit.Services.NavigationService.RemovePopupPageAsync(SharelinkApp.BusyPage);
                        }

                        if (TextView != null)
                        {
                            TextView.Focus();
                        }
                        if (string.IsNullOrEmpty(ErrorLabel.Text))
                        {
                            await HideError();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// An empty or null message is treated as hiding the error. Otherwise the text is set
        /// first, then the frame fades to full opacity over the given milliseconds. The entry is
        /// refocused unless setFocus is false.
        /// </summary>
        internal async Task ShowError(string msg, uint milliseconds = 200, bool setFocus = true)
        {
            if (!string.IsNullOrEmpty(msg))
            {
                ErrorLabel.Text = msg;
                await ErrorFrame.FadeTo(1, milliseconds);
                if (setFocus)
                    TextView.Focus();
            }
            else
            {
                await HideError();
            }
        }

        /// <summary>
        /// The text is cleared before the fade starts, so IsCurrentView's empty-text check sees the
        /// error as already gone.
        /// </summary>
        internal async Task HideError(uint milliseconds = 200)
        {
            ErrorLabel.Text = string.Empty;

            await ErrorFrame.FadeTo(0, milliseconds);
        }

        protected virtual IDiscoveredDeviceViewModel ML => Page.ML;

        protected virtual double PF => SharelinkApp.Size.GetSize(15d, 10d);

        protected int ConnectAttempts { get; set; }

        /// <summary>
        /// BindingContext is the device's credentials rather than the device itself, so bindings
        /// inside View resolve against the credentials. Content is assigned only when it is null. A
        /// later call with another device rebinds the existing tree and does not rebuild it. Vm is
        /// looked up again from the locator on every call.
        /// </summary>
        internal virtual void SetBindingContext(IDiscoveredDeviceViewModel d)
        {
            Vm = ViewModels.Locator.Current.ConnectDeviceService.ConnectWizardVM;

            BindingContext = d.Credentials;
            if (Content == null)
            {
                Content = View;
            }
        }
       
        /// <summary>
        /// Uses the locator's view model directly, not the Vm field, so cancelling also works
        /// before SetBindingContext has set Vm.
        /// </summary>
        protected virtual void OnCancelButtonClicked(object sender, System.EventArgs e)
        {
            ViewModels.Locator.Current.ConnectDeviceService.ConnectWizardVM.CancelConnectWizard();
        }

        internal abstract Task OnAppearing();

        internal abstract Task OnDisappearing();

        /// <summary>
        /// A single row, with CANCEL in column 0 and CONTINUE in column 1. Reading this property
        /// also creates both buttons.
        /// </summary>
        protected virtual Grid ButtonsLayout
        {
            get
            {
                if (buttonsLayout == null)
                {
                    buttonsLayout = new Grid
                    {
                        BackgroundColor = Color.Transparent,
                        Padding = DefaultPadding,
                        ColumnSpacing = 25,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                    buttonsLayout.Children.Add(CancelButton, 0, 0);
                    buttonsLayout.Children.Add(SubmitButton2, 1, 0);
                }
                return buttonsLayout;
            }
        }

        /// <summary>
        /// RememberMeText is read only once, when the checkbox is created, so later changes to that
        /// property do not reach the control. The changed handler is subscribed once, together with
        /// creation.
        /// </summary>
        protected internal Controls.RememberMeCheckbox CheckBox
        {
            get
            {
                if (_checkBox == null)
                {
                    _checkBox = new Controls.RememberMeCheckbox
                    {
                        WidthRequest = 40,
                        HeightRequest = 40,
                        Checked = false,
                        Text = RememberMeText
                    };

                    _checkBox.CheckedChanged += OnRememberCheckboxChanged;
                }
                return _checkBox;
            }
        }

        /// <summary>
        /// Two separators, both created fully transparent. Nothing in this class changes their
        /// opacity.
        /// </summary>
        protected BoxView[] Lines
        {
            get
            {
                if (lines == null)
                {
                    lines = new BoxView[2]
                    {
                        new BoxView
                        {
                            Opacity = 0,
                            BackgroundColor = SharelinkApp.GetColor("ListSeparator"),
                            HeightRequest = 1.5,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.Center
                        },
                        new BoxView
                        {
                            Opacity = 0,
                            BackgroundColor = SharelinkApp.GetColor("ListSeparator"),
                            HeightRequest = 1.5,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.Center
                        }
                    };
                }
                return lines;
            }
        }

        /// <summary>
        /// Returns a new BoxView on each call. Nothing is cached, so each result can be added to a
        /// layout separately.
        /// </summary>
        protected BoxView GetBoxMarker(Color c)
        {
            return new BoxView
            {
                BackgroundColor = c,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }

        protected abstract View View
        {
            get;
        }

        protected virtual bool HasCheckbox => true;

        /// <summary>
        /// Children are added in the order entry, underline, then the optional checkbox.
        /// HasCheckbox is checked only at this first build.
        /// </summary>
        protected virtual Layout<View> EntryLayout
        {
            get
            {
                if (entryLayout == null)
                {
                    entryLayout = new StackLayout
                    {
                        BackgroundColor = Color.Transparent,
                        Spacing = 5,
                        Padding = DefaultPadding,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };
                    entryLayout.Children.Add(TextView);
                    entryLayout.Children.Add(Underline);
                    if (HasCheckbox)
                    {
                        entryLayout.Children.Add(CheckBox);
                    }
                }
                return entryLayout;
            }
        }

        /// <summary>
        /// Light grey by default. The entry's focus handler changes it to the Primary color while
        /// focused and back when focus is lost.
        /// </summary>
        protected BoxView Underline
        {
            get
            {
                if (entryLine == null)
                {
                    entryLine = new BoxView
                    {
                        VerticalOptions = LayoutOptions.Center,
                        Opacity = 0.4,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = 1.5,
                        BackgroundColor = Color.LightGray
                    };
                }
                return entryLine;
            }
        }

        /// <summary>
        /// Starts disabled. The entry's TextChanged handler enables it only while the text is
        /// non-empty.
        /// </summary>
        protected virtual Lanterex.Forms.Controls.ImageButton SubmitButton2
        {
            get
            {
                if (submitButton2 == null)
                {
                    // Resolved through SharelinkApp.Font.GetNamedSize with the same named sizes
                    // GetActionButton uses, so both action buttons get the same text size.
                    var font = SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Large, NamedSize.Large, NamedSize.Medium, NamedSize.Medium); 

                    submitButton2 = new Lanterex.Forms.Controls.ImageButton
                    {
                        Text = "CONTINUE",
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };

                    submitButton2.BackgroundGradient = SharelinkApp.GetBackground();
                    submitButton2.BorderColor = Color.Transparent;
                    submitButton2.BackgroundColor = Color.Transparent;
                    submitButton2.CornerRadius = 1;
                    submitButton2.BorderWidth = 2;
                    submitButton2.TextColor = Color.White;
                    submitButton2.FontSize = font;
                    submitButton2.IsEnabled = false;
                    submitButton2.WidthRequest = SharelinkApp.Size.GetSize(115, 200);
                    submitButton2.HeightRequest = SharelinkApp.Size.GetSize(45, 65);

                    submitButton2.Clicked += OnSubmitButtonClicked;
                }
                return submitButton2;
            }
        }

        /// <summary>
        /// Built from GetActionButton, then the filled Primary background and white text are
        /// replaced with a transparent background and blue text.
        /// </summary>
        protected virtual Controls.HyperlinkButton CancelButton
        {
            get
            {
                if (cancelButton == null)
                {
                    cancelButton = GetActionButton(LayoutOptions.FillAndExpand, "CANCEL");
                    cancelButton.BackgroundColor = Color.Transparent;
                    cancelButton.TextColor = Color.FromHex("#0061CD");
                    cancelButton.Clicked += OnCancelButtonClicked;
                }
                return cancelButton;
            }
        }

        /// <summary>
        /// Starts at opacity 0, so the error is hidden by opacity and not by the label text.
        /// Reading this property also creates ErrorLabel as its content.
        /// </summary>
        protected virtual Controls.BorderFrame ErrorFrame
        {
            get
            {
                if (errorFrame == null)
                {
                    errorFrame = new Controls.BorderFrame
                    {
                        Opacity = 0,
                        IsClippedToBounds = true,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HasShadow = false,
                        BorderColor = Color.Red,
                        Content = ErrorLabel
                    };
                }
                return errorFrame;
            }
        }

        protected virtual Controls.SharelinkLabel ErrorLabel
        {
            get
            {
                if (errorLabel == null)
                {
                    errorLabel = SharelinkApp.Labels.GetLabel(string.Empty, Color.Red, FontAttributes.None, SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Micro, NamedSize.Small));
                    // This default text is present from creation but stays invisible until the
                    // frame fades in. Because it is non-empty, IsCurrentView will not call
                    // HideError until the text is cleared.
                    errorLabel.Text = "Invalid Password. Try Again.";
                    errorLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                    errorLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    errorLabel.HorizontalTextAlignment = TextAlignment.Center;
                    errorLabel.VerticalTextAlignment = TextAlignment.Center;
                    errorLabel.LineBreakMode = LineBreakMode.MiddleTruncation;
                }

                return errorLabel;
            }
        }


        /// <summary>
        /// The instance comes from InitializeTextEntry, then the shared styling below is applied on
        /// top of it. A subclass override that sets color, font or placeholder is therefore
        /// overwritten.
        /// </summary>
        protected internal Controls.BorderlessEntry TextView
        {
            get
            {
                if (textEntry == null)
                {
                    textEntry = InitializeTextEntry();

                    textEntry.TextColor = Color.Black;
                    textEntry.FontSize = SharelinkApp.Font.GetNamedSize(typeof(Entry), NamedSize.Micro, NamedSize.Medium);
                    textEntry.PlaceholderColor = Color.Gray;
                    textEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
                    textEntry.VerticalOptions = LayoutOptions.End;
                    textEntry.Placeholder = PlaceholderText; ;
                    textEntry.BackgroundColor = Color.Transparent;
                    // Changes the underline color to show focus.
                    textEntry.FocusChanged += (s, e) =>
                    {
                        if (e.IsFocused)
                            Underline.BackgroundColor = SharelinkApp.GetColor("Primary");
                        else
                            Underline.BackgroundColor = Color.LightGray;
                    };
                    // Runs the subclass hook first, then hides the error and updates whether
                    // CONTINUE is enabled.
                    textEntry.TextChanged += (s, e) =>
                    {
                        OnTextEntryChanged(e.NewTextValue);

                        // The fade is not awaited, so typing continues while the error frame fades
                        // out over 150 ms.
                        ErrorFrame.FadeTo(0, 150);
                        SubmitButton2.IsEnabled = !string.IsNullOrEmpty(e.NewTextValue);
                    };
                    // Calls the submit handler directly, with SubmitButton2 as the sender, so the
                    // button's IsEnabled state does not gate submission by the return key.
                    textEntry.Completed += (s, e) =>
                    {
                        OnSubmitButtonClicked(SubmitButton2, EventArgs.Empty);
                    };
                }

                return textEntry;
            }
        }

        /// <summary>
        /// Default does nothing. Subclasses override it to react to each text change before the
        /// base handler updates the error and the button.
        /// </summary>
        protected virtual void OnTextEntryChanged(string text)
        {
        }

        /// <summary>
        /// Created without content. Nothing in this class assigns what it scrolls.
        /// </summary>
        protected ScrollView ScrollWrapper
        {
            get
            {
                if (_scrollWrapper == null)
                {
                    _scrollWrapper = new ScrollView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Start
                    };
                }
                return _scrollWrapper;
            }
        }

        /// <summary>
        /// Override point for the kind of entry, for example to set IsPassword. Only settings that
        /// TextView does not overwrite afterwards take effect.
        /// </summary>
        protected virtual Controls.BorderlessEntry InitializeTextEntry()
        {
            return new Controls.BorderlessEntry
            {
                IsPassword = false
            };
        }

        /// <summary>
        /// Returns a new button on each call. Its height and width come from
        /// SharelinkApp.Size.GetSize with two candidate values each, and its text is shown in upper
        /// case.
        /// </summary>
        protected Controls.HyperlinkButton GetActionButton(LayoutOptions h, string text)
        {
            var font = SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Large, NamedSize.Large, NamedSize.Medium, NamedSize.Medium);

            return new Controls.HyperlinkButton
            {
                CornerRadius = 0,
                BorderColor = Color.Transparent,
                IsEnabled = true,
                IsUpperCase = true,
                Margin = new Thickness(0, 0, 0, 0),
                TextColor = Color.White,
                BackgroundColor = SharelinkApp.GetColor("Primary"),
                HorizontalOptions = h,
                Text = text,
                HeightRequest = SharelinkApp.Size.GetSize(38, 58),
                WidthRequest = SharelinkApp.Size.GetSize(115, 175),
                FontSize = font,
                FontAttributes = FontAttributes.Bold
            };
        }
    }
}
