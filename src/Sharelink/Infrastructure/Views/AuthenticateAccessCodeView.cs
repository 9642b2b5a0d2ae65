/*
 * Builds an access-code entry step for a device-connection wizard: a row of code fields with
 * colored underline markers above a numeric keypad, all bound to an AccesCodeDeviceViewModel2. The
 * layout is built lazily on the first read of View, which calls CreateView. CreateView creates the
 * view model and fills the button, field and marker dictionaries before FrameContainer,
 * ContentGrid and KeypadGrid read them. Keypad buttons pass their value to the view model's
 * commands. When the view model raises Completed, the code is copied into ML.Credentials and
 * submitted through ConnectDeviceService; a failed connect clears the entry, may show a toast and
 * shakes the code row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using Sharelink.Data.Abstractions.Enums;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.ViewModels;
using Rg.Plugins.Popup.Pages;
using Sharelink.Infrastructure.Toolkit.Services;
using Lanterex.Platform;
using Sharelink.Plugin.Utility;
using Sharelink.Infrastructure.Views.Converters;
using Lanterex.Forms.Controls;
using Lanterex.Platform.Abstractions;

namespace Sharelink.Infrastructure.Views
{
    public class AuthenticateAccessCodeView : AuthenticateView
    {
        public AuthenticateAccessCodeView(AuthenticateWizardPage p) : base(p) { }


        public override string RememberMeText => "Remember Code";

        public override string PlaceholderText => String.Empty;


        internal override bool IsCurrentView
        {
            get => base.IsCurrentView;
            // Runs whenever the wizard sets this step's current state. On becoming current it
            // hands ML to the view model and hides the remember checkbox when ConfirmationModeEnum
            // is None. It clears any partly typed code while the device is Disconnected or
            // Connecting, then loads the checkbox from the stored flag. ViewModel is assigned only
            // in CreateView.
            set
            {
                base.IsCurrentView = value;
                if (value)
                {
                    ViewModel.SetDevice(ML);

                    bool pushOnDevice = ML.Model.ConfirmationModeEnum == ConfirmationMode.None;
                    this.CheckBox.IsVisible = !pushOnDevice;

                    if (ML.ConnectStatus == ConnectStatus.Disconnected || ML.ConnectStatus == ConnectStatus.Connecting)
                        ViewModel.ClearKeyPad();

                    this.CheckBox.Checked = ML.Credentials.RememberAccesscode;
                }
            }
        }


        protected override View View
        {
            get
            {
                    // Built once. CreateView also creates the view model, so the first read of
                    // View is what wires the whole step.
                    if (_view == null)
                        _view = CreateView();
                return _view;
            }
        }


        Grid _accessCodeGrid;
        Grid AccessCodeGrid
        {
            get
            {
                if (_accessCodeGrid == null)
                {
                    // Four equal columns hold the code fields, with the column taken from each
                    // field's Index. Row 0 holds the digits and row 1 is a strip 2 units high for
                    // the colored markers.
                    _accessCodeGrid = new Grid
                    {
                        RowSpacing = 3,
                        BackgroundColor = Color.Transparent,                        
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        ColumnSpacing = SharelinkApp.Size.GetSize(25, 25, 15, 15),
                        HeightRequest = SharelinkApp.Size.GetSize(50, 50, 25, 30),
                        Padding = 0,
                        ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition {Width = GridLength.Star},
                            new ColumnDefinition {Width = GridLength.Star},
                            new ColumnDefinition {Width = GridLength.Star},
                            new ColumnDefinition {Width = GridLength.Star},
                        },
                        RowDefinitions = new RowDefinitionCollection
                        {
                            new RowDefinition{Height = GridLength.Star},
                            new RowDefinition{Height = new GridLength(2, GridUnitType.Absolute)},
                        }
                    };
                }
                return _accessCodeGrid;
            }
        }

        Grid _contentGrid;
        Grid ContentGrid
        {
            get
            {
                if (_contentGrid == null)
                {
                    // Row 0 sizes to the code row and row 1 takes the remaining height for the
                    // keypad.
                    _contentGrid = new Grid
                    {
                        Padding = SharelinkApp.Size.GetSize(new Thickness(75, 55, 75, 55), new Thickness(75, 55, 75, 55), new Thickness(35, 25, 35, 35), new Thickness(35, 25, 35, 35)),
                        ColumnSpacing = 0,
                        RowSpacing = SharelinkApp.Size.GetSize(25, 25, 20, 20),
                        BackgroundColor = Color.Transparent,                        
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        RowDefinitions = new RowDefinitionCollection
                        {
                            new RowDefinition {Height = GridLength.Auto},
                            new RowDefinition {Height = GridLength.Star},
                        },
                    };

                    // Reading KeypadGrid here pulls buttons out of keypadButtonDictionary, so this
                    // getter must not run before CreateView has filled that dictionary.
                    _contentGrid.Children.Add(AccessCodeGrid, 0, 0);
                    _contentGrid.Children.Add(KeypadGrid, 0, 1);
                }
                return _contentGrid;
            }
        }

        Controls.HyperlinkButton _cancelButton;
        protected override Controls.HyperlinkButton CancelButton
        {
            get
            {
                if (_cancelButton == null)
                {
                    // Reuses the base button and caches it, so these layout changes run once. A
                    // request of -1 removes any explicit size, letting the button size to its
                    // content.
                    _cancelButton = base.CancelButton;
                    _cancelButton.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    _cancelButton.HeightRequest = -1;
                    _cancelButton.WidthRequest = -1;
                }
                return _cancelButton;
            }
        }

        Button backspaceButton;
        protected Button BackspaceButton
        {
            get
            {
                if (backspaceButton == null)
                {
                    // Shows only the delete icon. Its Command is bound to the Delete keypad entry
                    // in CreateView.
                    backspaceButton = new Button
                    {
                        Text = string.Empty,
                        BackgroundColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        BorderWidth = 1,
                        BorderColor = Color.LightGray,
                        TextColor = Color.DarkGray,
                        CornerRadius = 5,
                        ImageSource = "icn_backspace_delete.png"
                    };
                }
                return backspaceButton;
            }
        }

        Grid _keypadGrid;
        Grid KeypadGrid
        {
            get
            {
                if (_keypadGrid == null)
                {
                    _keypadGrid = new Grid
                    {
                        ColumnSpacing = SharelinkApp.Size.GetSize(20, 20, 10, 10),
                        RowSpacing = SharelinkApp.Size.GetSize(20, 20, 10, 10),
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    };

                    // Three columns by four rows. Digits 1-9 fill rows 0-2 from left to right; the
                    // last row has 0 in the middle and backspace on the right, leaving the
                    // bottom-left cell empty.
                    _keypadGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    _keypadGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    _keypadGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    _keypadGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                    _keypadGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                    _keypadGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                    _keypadGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                    // Star sizing is only a first pass; the handler replaces it with fixed square
                    // cells once real sizes are known.
                    _keypadGrid.SizeChanged += OnKeypadGridSizeChanged;

                    // Indexing by 0-9 requires the view model's Keypad to supply every digit; a
                    // missing one throws KeyNotFoundException.
                    _keypadGrid.Children.Add(keypadButtonDictionary[1], 0, 0);
                    _keypadGrid.Children.Add(keypadButtonDictionary[2], 1, 0);
                    _keypadGrid.Children.Add(keypadButtonDictionary[3], 2, 0);
                    _keypadGrid.Children.Add(keypadButtonDictionary[4], 0, 1);
                    _keypadGrid.Children.Add(keypadButtonDictionary[5], 1, 1);
                    _keypadGrid.Children.Add(keypadButtonDictionary[6], 2, 1);
                    _keypadGrid.Children.Add(keypadButtonDictionary[7], 0, 2);
                    _keypadGrid.Children.Add(keypadButtonDictionary[8], 1, 2);
                    _keypadGrid.Children.Add(keypadButtonDictionary[9], 2, 2);

                    _keypadGrid.Children.Add(keypadButtonDictionary[0], 1, 3);
                    _keypadGrid.Children.Add(BackspaceButton, 2, 3);
                }
                return _keypadGrid;
            }
        }


        /// <summary>
        /// Buttons are keyed by their keypad Value, which covers the digits plus the Delete and
        /// Cancel values.
        /// </summary>
        IDictionary<int, Button> keypadButtonDictionary;
        /// <summary>
        /// Code labels and underline markers are both keyed by the KeyCode field Index, which is
        /// also their grid column.
        /// </summary>
        IDictionary<int, Label> keycodeFieldDictionary;
        IDictionary<int, BoxView> markersDictionary;


        /// <summary>
        /// Sizes the keypad to square buttons, using the first child's width and height once layout
        /// has produced a real cell size.
        /// </summary>
        void OnKeypadGridSizeChanged(object sender, EventArgs e)
        {

            Grid keypadGrid = sender as Grid;

            double width = 0;
            double height = 0;
            if (keypadGrid.Children.Count > 0)
            {
                width = keypadGrid.Children[0].Width;
                height = keypadGrid.Children[0].Height;
            }

            // Early layout passes can report sizes of 0 or -1. Returning here keeps the handler
            // attached until a usable size arrives.
            if (width <= 0 || height <= 0)
                return;


            // Detaching before the rows and columns are resized keeps that resize from re-entering
            // this handler, so the sizing happens once.
            keypadGrid.SizeChanged -= OnKeypadGridSizeChanged;

            // The button side is the smaller of two values: a third of (80% of the code row's
            // width minus a platform gap), and the cell's shorter side. Example: a code row 500
            // wide with a gap of 40 gives (400 - 40) / 3 = 120; a 150 x 130 cell gives 130, so the
            // buttons become 120 square.
            var buttonSize = Math.Min(((AccessCodeGrid.Width * 0.8) - SharelinkApp.Size.GetSize(20, 40)) / 3, Math.Min(width, height));


            foreach (var row in keypadGrid.RowDefinitions)
                row.Height = new GridLength(buttonSize);
            foreach (var col in keypadGrid.ColumnDefinitions)
                col.Width = new GridLength(buttonSize);

            // Fixed-size cells no longer fill the space, so the keypad and its parent are centered
            // instead.
            keypadGrid.HorizontalOptions = LayoutOptions.CenterAndExpand;
            ((keypadGrid.Parent as Grid)).VerticalOptions = LayoutOptions.CenterAndExpand;
        }

        /// <summary>
        /// Builds the underline for one code field. Its BackgroundColor follows the field's Color
        /// property through the shared boxViewConverter.
        /// </summary>
        BoxView CreateMarker(IAccessCodeField f, String binding)
        {
            var marker = new BoxView();
            marker.VerticalOptions = LayoutOptions.FillAndExpand;
            marker.HorizontalOptions = LayoutOptions.FillAndExpand;
            marker.BindingContext = f;

            marker.SetBinding(BoxView.BackgroundColorProperty, binding, converter: boxViewConverter);

            return marker;
        }

        /// <summary>
        /// Builds the label for one code digit, bound to the field's Text. It is fixed at 90 wide
        /// and aligned to the bottom so it sits just above its marker.
        /// </summary>
        Label CreateField(IAccessCodeField f, String binding)
        {
            var accessField = SharelinkApp.Labels.GetLabel(binding, f, Color.Black, FontAttributes.None, SharelinkApp.Font.GetSizeByTargetIdiom(20, 40));
            accessField.HorizontalOptions = LayoutOptions.Center;
            accessField.VerticalOptions = LayoutOptions.End;
            accessField.HorizontalTextAlignment = TextAlignment.Center;
            accessField.WidthRequest = SharelinkApp.Size.GetSize(90, 90, 90, 90);
            
            accessField.SetBinding(Label.TextProperty, binding);

            return accessField;
        }

        /// <summary>
        /// Builds a digit key that shows the view model's Text. When tapped it runs the view
        /// model's Command with Value as the parameter, so the view model learns which digit was
        /// pressed.
        /// </summary>
        Button CreateNumberButton(IAccessCodeButton viewModel)
        {
            var button = new ExtendedButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BorderWidth = 1,
                BorderColor = Color.Black,
                BackgroundColor = Color.White,
                TextColor = Color.Black,
                CornerRadius = 5,
                FontFamily = "OpenSans-Regular",
                FontSize = SharelinkApp.Font.GetNamedSize(typeof(Button), NamedSize.Large, NamedSize.Large),
            };


            button.BindingContext = viewModel;
            button.SetBinding(Button.TextProperty, "Text");
            button.SetBinding(Button.CommandProperty, nameof(viewModel.Command));
            button.SetBinding(Button.CommandParameterProperty, nameof(viewModel.Value));

            return button;
        }

        /// <summary>
        /// Null until View is first read.
        /// </summary>
        AccesCodeDeviceViewModel2 ViewModel { get; set; }

        /// <summary>
        /// Raised by the view model when the code is complete. Copies the finished code into the
        /// credentials, then submits as if SubmitButton2 had been pressed.
        /// </summary>
        private void ViewModel_Completed(object sender, EventArgs e)
        {
            ML.Credentials.AccessCode = this.ViewModel.AccessCode;
            this.OnSubmitButtonClicked(SubmitButton2, e);
        }


        ContentView _frameContainer;
        ContentView FrameContainer
        {
            get
            {
                if (_frameContainer == null)
                {
                    // Places each code field at its Index column, with the digit label on row 0
                    // and its marker on row 1.
                    foreach (var f in ViewModel.KeyCode)
                    {                   

                        var field = keycodeFieldDictionary[f.Index];
                        AccessCodeGrid.Children.Add(field, f.Index, 0);
                        var marker = markersDictionary[f.Index];
                        AccessCodeGrid.Children.Add(marker, f.Index, 1);
                    }

                    // This white container wraps ContentGrid, which pulls in AccessCodeGrid and
                    // KeypadGrid. It is the root that CreateView returns as the step's View.
                    _frameContainer = new ContentView
                    {
                        Padding = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.White,
                        Content = ContentGrid,
                    };
                }

                return _frameContainer;
            }
        }

        /// <summary>
        /// Order matters here. The view model comes first, then the three dictionaries, and only
        /// then FrameContainer, whose getters read all of them.
        /// </summary>
        View CreateView()
        {
            ViewModel = new AccesCodeDeviceViewModel2(ML);
            ViewModel.Completed += ViewModel_Completed;

            base.BindingContext = ViewModel;

            keypadButtonDictionary = new Dictionary<int, Button>(ViewModel.Keypad.Count);
            // Only entries with a Value from 0 to 9 become digit buttons. The Delete and Cancel
            // entries are handled below.
            foreach (var kpk in ViewModel.Keypad.Where(k => k.Value >= 0 && k.Value <= 9))
                keypadButtonDictionary.Add(kpk.Value, CreateNumberButton(kpk));

            var backspaceVM = ViewModel.Keypad.Where(k => k.AccessKeyCode == AccessKeyCodeType.Delete).FirstOrDefault();
            var cancelVM = ViewModel.Keypad.Where(k => k.AccessKeyCode == AccessKeyCodeType.Cancel).FirstOrDefault();

            // Keypad must contain Delete and Cancel entries whose Values differ from the digits
            // and from each other. A missing entry is null here, and a duplicate Value makes Add
            // throw.
            keypadButtonDictionary.Add(backspaceVM.Value, BackspaceButton);
            keypadButtonDictionary.Add(cancelVM.Value, CancelButton);

            // Backspace gets only a Command binding; unlike the digit buttons, it has no
            // CommandParameter.
            BackspaceButton.IsEnabled = true;
            BackspaceButton.BindingContext = backspaceVM;
            BackspaceButton.SetBinding(Button.CommandProperty, nameof(backspaceVM.Command));


            keycodeFieldDictionary = new Dictionary<int, Label>(ViewModel.KeyCode.Count);
            foreach (var f in ViewModel.KeyCode)
                keycodeFieldDictionary.Add(f.Index, CreateField(f, nameof(f.Text)));

            markersDictionary = new Dictionary<int, BoxView>(ViewModel.KeyCode.Count);
            foreach (var f in ViewModel.KeyCode)
                markersDictionary.Add(f.Index, CreateMarker(f, nameof(f.Color)));

            return FrameContainer;
        }

        /// <summary>
        /// One converter instance is shared by every marker in every instance of this view.
        /// </summary>
        static Converters.BoxViewBackgroundColorConverter boxViewConverter = new Converters.BoxViewBackgroundColorConverter();

        protected override int Index => 7;

        /// <summary>
        /// Writes the checkbox state straight into the credentials.
        /// </summary>
        protected override void OnRememberCheckboxChanged(object sender, Controls.CheckedChangedEventArgs e)
        {
            ML.Credentials.RememberAccesscode = e.Checked;
        }

        /// <summary>
        /// Points the remember checkbox and the text entry at the given device's Credentials
        /// properties. When content already exists, the old bindings are removed before the new
        /// ones are set.
        /// </summary>
        internal override void SetBindingContext(IDiscoveredDeviceViewModel d)
        {
            base.SetBindingContext(d);

            if (this.Content != null)
            {
                this.CheckBox.RemoveBinding(RememberMeCheckbox.CheckedProperty);
                this.TextView.RemoveBinding(Entry.TextProperty);
            }
            this.CheckBox.SetBinding(RememberMeCheckbox.CheckedProperty, nameof(d.Credentials.RememberAccesscode));
            this.TextView.SetBinding(Entry.TextProperty, nameof(d.Credentials.AccessCode));
        }


        /// <summary>
        /// The submit path, also reached from ViewModel_Completed. It shows a busy popup and asks
        /// ConnectDeviceService to connect ML. It stops early if Connect returns true or the
        /// service's device reports Connected.
        /// </summary>
        protected override async void OnSubmitButtonClicked(object sender, EventArgs e)
        {
            SharelinkApp.BusyPage = new PopupBusyIndicatorPage(ML as Plugin.Abstractions.ViewModelBase);
            await NavigationService.PushPopupAsync(SharelinkApp.BusyPage);
            var b = await Locator.Current.ConnectDeviceService.Connect(ConnectWizardViewType.PAGE_ACCESSCODE, ML);

            if (b || Locator.Current.ConnectDeviceService.Device.ConnectStatus == ConnectStatus.Connected)
                return;
            
            var size = new Tuple<double, double, double, double>(110, 110, 100, 100);

            // After the Replace, the text reads "Code does not match any nearby ShareLink Pro
            // device."
            var message = $"Code does not match any nearby ShareLink Pro devices.".Replace("devices", "device");

            // If the attempt count cannot be read it stays 0, so the toast is still shown.
            int currentAttempts = 0;
            try
            {
                currentAttempts = Locator.Current.ConnectDeviceService.ConnectWizardVM.ConnectAttempts;
            }
            catch (Exception ex)
            { }
            // Runs on the main thread: clears the entry, shows the toast only while fewer than 3
            // attempts are counted (0, 1 or 2), removes the busy popup, then shakes the code row.
            Device.BeginInvokeOnMainThread(async () =>
            {
                TextView.Text = String.Empty;

                if (currentAttempts < 3)
                {
                    await NavigationService.PushPopupAsync(new PopupToastPage2(message, "INVALID CODE", size: size));
                    
                }
                await NavigationService.RemovePopupPageAsync(SharelinkApp.BusyPage);

                await AnimateShake();

                await NavigationService.RemovePopupPageAsync(SharelinkApp.BusyPage);
            });


        }

        /// <summary>
        /// OnDisappearing runs first, so the attempt count, bindings, entry text and keypad are
        /// reset before the base cancel. The credentials are cleared last.
        /// </summary>
        protected override async void OnCancelButtonClicked(object sender, EventArgs e)
        {
            await OnDisappearing();
            base.OnCancelButtonClicked(sender, e);
            ClearAccessCode();
        }

        private void ClearAccessCode()
        {
            this.ML.Credentials.AccessCode = string.Empty;
            this.ML.Credentials.RememberAccesscode = false;

            //remove device from remember me history if remember me is unchecked
            IDiscoveredDeviceViewModel vm = Locator.Current.Discovery.RememberMeHistory.FirstOrDefault(d => d.Model.IPAddress == this.ML.Model.IPAddress);
            if (vm != null && !vm.Credentials.ShouldRemember)
                Locator.Current.Discovery.RememberMeHistory.Remove(vm);
        }

        /// <summary>
        /// Resets the step. It zeroes the ConnectAttempts that AnimateShake checks, ends the
        /// connect wizard, unbinds the checkbox and entry, and clears the keypad if the view was
        /// built.
        /// </summary>
        internal override async Task OnDisappearing()
        {
            ConnectAttempts = 0;

            Locator.Current.ConnectDeviceService.ConnectWizardVM.DoneConnectWizard();

            // The bindings are removed before the text is emptied, so the blank text is not pushed
            // into Credentials.AccessCode through the Entry's default two-way binding.
            this.CheckBox.RemoveBinding(RememberMeCheckbox.CheckedProperty);
            this.TextView.RemoveBinding(Entry.TextProperty);

            this.TextView.Text = string.Empty;

            if (this.ViewModel != null)
                await this.ViewModel.ClearKeyPad();
        }
        

        /// <summary>
        /// There is nothing to prepare; the one-millisecond delay only keeps the method
        /// asynchronous.
        /// </summary>
        internal override async Task OnAppearing()
        {
            await Task.Delay(1);
            return;
        }

        /// <summary>
        /// Shakes the code row sideways, then clears the keypad without waiting for the animation
        /// to end.
        /// </summary>
        internal async Task AnimateShake()
        {
            int rand = 10;
            var anim = new Animation();
            double prev = 0;
            // With double steps, i takes the values 0, 0.1, ... up to just under 0.8, giving nine
            // segments. i % 2 == 0 holds only at i = 0, so the first segment starts 10 right of
            // the current offset and the rest start 10 left. Each segment eases back to the
            // starting offset over roughly a tenth of the timeline.
            for (double i = 0; i <= 0.8; i += 0.1)
            {
                var dif = (i % 2 == 0) ? AccessCodeGrid.TranslationX + rand : AccessCodeGrid.TranslationX - rand;
                var rotation = new Animation(d => AccessCodeGrid.TranslationX = d, dif, AccessCodeGrid.TranslationX, Easing.Linear);
                prev += 0.1f;
                anim.Add(i, prev, rotation);
            }
            // The animation lasts 500 ms. When it finishes, if this view's ConnectAttempts is 3 or
            // more, it cancels the step and shows a message box. This check reads the view's own
            // ConnectAttempts, not the ConnectWizardVM count used for the toast.
            anim.Commit(AccessCodeGrid, "MoJo", 1000, 500, Easing.Linear, async (d, b) =>
            {
                if(this.ConnectAttempts >= 3)
                {
                    this.OnCancelButtonClicked(CancelButton, EventArgs.Empty);
                    CrossUtility.Current.ShowMessageBox("Connection Unsuccessful", "Connection has not been made for this device.", "OK", "");
                }
                return;
            });

            // The keypad is cleared 250 ms in, while the shake is still running.
            await Task.Delay(250);
            await this.ViewModel.ClearKeyPad();        
        }
    }
}
