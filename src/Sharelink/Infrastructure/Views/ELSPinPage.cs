/*
 * A wizard page where the user types a numeric access code on an on-screen keypad and is then
 * routed according to how the connection attempt answers. CreateView must run first. It creates
 * the view model, builds the buttons, code labels and markers, and stores them in dictionaries.
 * The lazy layout properties later read those dictionaries when BottomContent pulls in
 * FrameContainer, ContentGrid, AccessCodeGrid and KeypadGrid. When the view model raises
 * Completed, the typed code goes to ConnectService.ConnectAsync. The base page's authentication
 * callback then shows an error with a shake, or pushes the approval, role or password page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Lanterex.Forms.Controls;
using Lanterex.Platform.Net;

using Xamarin.Forms;
using Xamarin.Essentials;
using Sharelink.Data.Abstractions.Services;
using Sharelink.Infrastructure.Model;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.Views.Converters;

using M = Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Data.Abstractions;

namespace Sharelink.Infrastructure.Views
{
	/// <summary>
	/// Keeps the wizard base page's flow and replaces its bottom area, cancel button and texts with
	/// a keypad layout. Every layout piece is built once on first read and cached in the fields
	/// below.
	/// </summary>
	public class ELSPinPage : ELSWizardPage
	{
        #region Fields

        /// <summary>
        /// Created lazily by BackspaceButton and used as the keypad's Delete key; its command
        /// binding is attached in CreateView.
        /// </summary>
        Xamarin.Forms.Button backspaceButton;

        HyperlinkButton _cancelButton;
        ContentView _frameContainer;
        Grid _keypadGrid;
        /// <summary>
        /// Keyed by key value: the digits 0 to 9 plus the Delete and Cancel key values from the
        /// view model's keypad. KeypadGrid looks the digits up by these numbers.
        /// </summary>
        IDictionary<int, Xamarin.Forms.Button> keypadButtonDictionary;
        /// <summary>
        /// Keyed by IAccessCodeField.Index; each label shows one entered digit and sits in the
        /// column whose number is that index.
        /// </summary>
        IDictionary<int, Label> keycodeFieldDictionary;
        /// <summary>
        /// Keyed by the same field index as the labels; each box is the thin coloured bar placed
        /// under its label.
        /// </summary>
        IDictionary<int, BoxView> markersDictionary;
        Grid _accessCodeGrid;
        Grid _contentGrid;

        /// <summary>
        /// Null until CreateView runs, so none of the lazy layout getters that read it may run
        /// earlier.
        /// </summary>
        M.AccesCodeDeviceViewModel2 ViewModel;

        Button searchDevicesButton;

        SharelinkLabel _descTitle;
        SharelinkLabel _searchDesc;

        #endregion Fields
        public ELSPinPage()
		{
			BackgroundColor = Color.White;
		}
        #region Properties

        /// <summary>
        /// Built on first read and cached in the base class's bottomContent field; its only child
        /// is FrameContainer, so reading it triggers the whole layout chain.
        /// </summary>
        protected override Grid BottomContent
        {

            get
            {

                if (bottomContent == null)
                {

                    bottomContent = new Grid
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                    bottomContent.Children.Add(FrameContainer);
                }

                return bottomContent;
            }
        }

        /// <summary>
        /// Always false, so the base wizard is told this page has no cancel step.
        /// </summary>
        protected override bool CanCancel
        {

            get
            {
                return false;
            }
        }

        protected override string RememberMeText
        {

            get => "Remember Code";
        }

        protected override bool HasCheckbox => false;

        /// <summary>
        /// On first read this places each field's label in row 0 and its marker in row 1 of
        /// AccessCodeGrid, using the field index as the column. It then wraps ContentGrid in a
        /// white, unpadded ContentView. The dictionary lookups throw if CreateView has not filled
        /// them for every field index.
        /// </summary>
        private ContentView FrameContainer
        {

            get
            {

                if (_frameContainer == null)
                {

                    foreach (IAccessCodeField field in ViewModel.KeyCode)
                    {
                        // The field index is both the dictionary key and the grid column, so the
                        // labels and markers line up only when the indexes are unique.
                        Label lbl = keycodeFieldDictionary[field.Index];

                        AccessCodeGrid.Children.Add(lbl, field.Index, 0);

                        BoxView box = markersDictionary[field.Index];

                        AccessCodeGrid.Children.Add(box, field.Index, 1);
                    }

                    _frameContainer = new ContentView
                    {
                        Padding = 0d,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.White,
                        Content = ContentGrid
                    };
                }

                return _frameContainer;
            }
        }

        /// <summary>
        /// Holds the code display: four equal star columns, a star row for the digit labels and a
        /// fixed 2-unit row for the markers. SharelinkApp.Size.GetSize picks one entry from each
        /// four-value list for the spacing and height.
        /// </summary>
        private Grid AccessCodeGrid
        {

            get
            {

                if (_accessCodeGrid == null)
                {

                    _accessCodeGrid = new Grid
                    {
                        RowSpacing = 3d,
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        ColumnSpacing = SharelinkApp.Size.GetSize(new List<double> { 25d, 25d, 15d, 15d }),
                        HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 50d, 50d, 25d, 30d }),
                        Padding = 0d,
                        ColumnDefinitions =
                        {
                            new ColumnDefinition
                            {
                                Width = GridLength.Star
                            },
                            new ColumnDefinition
                            {
                                Width = GridLength.Star
                            },
                            new ColumnDefinition
                            {
                                Width = GridLength.Star
                            },
                            new ColumnDefinition
                            {
                                Width = GridLength.Star
                            }
                        },
                        RowDefinitions =
                        {

                            #region Label
                            new RowDefinition
                            {
                                Height = GridLength.Star
                            },
                            #endregion Label

                            #region Appearance
                            new RowDefinition
                            {
                                Height = new GridLength(2d, GridUnitType.Absolute)
                            }
                            #endregion Appearance
                        }
                    };
                }

                return _accessCodeGrid;
            }
        }

        private SharelinkLabel DescriptionTitle
        {

            get
            {

                if (_descTitle == null)
                {
                    // The font size is chosen between Medium and Large by the app's font helper;
                    // the same helper also takes a four-entry list elsewhere.
                    Double size = SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Medium, NamedSize.Large);
                    _descTitle = SharelinkApp.Labels.GetLabel(null, Color.FromHex("#1F282E"), FontAttributes.Bold, size); ;

                    _descTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    _descTitle.VerticalOptions = LayoutOptions.CenterAndExpand;

                    _descTitle.HorizontalTextAlignment = TextAlignment.Center;
                    _descTitle.VerticalTextAlignment = TextAlignment.Center;

                    _descTitle.Text = "Enter code shown on display";
                }

                return _descTitle;
            }
        }

        private SharelinkLabel SearchDescription
        {

            get
            {

                if (_searchDesc == null)
                {
                    // One named size per entry, handed to GetLabel to pick from in the same way as
                    // the size lists passed to GetSize.
                    List<NamedSize> sizes = new List<NamedSize> { NamedSize.Large, NamedSize.Large, NamedSize.Small, NamedSize.Small };
                    _searchDesc = SharelinkApp.Labels.GetLabel(null, Color.FromHex("#1F282E"), FontAttributes.None, sizes);

                    _searchDesc.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    _searchDesc.VerticalOptions = LayoutOptions.CenterAndExpand;

                    _searchDesc.HorizontalTextAlignment = TextAlignment.Center;
                    _searchDesc.VerticalTextAlignment = TextAlignment.Center;

                    _searchDesc.Text = "Code not working or unavailable? Try searching for devices.";
                }

                return _searchDesc;
            }
        }

        /// <summary>
        /// A single-column stack. Four Auto rows size to their content, and the last Star row gives
        /// the keypad whatever height is left.
        /// </summary>
        private Grid ContentGrid
        {


            get
            {

                if (_contentGrid == null)
                {

                    _contentGrid = new Grid
                    {
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness> { new Thickness(75, 15, 75, 55), new Thickness(75, 15, 75, 55), new Thickness(35, 5, 35, 35), new Thickness(35, 5, 35, 35) }),
                        ColumnSpacing = 0,
                        RowSpacing = SharelinkApp.Size.GetSize(new List<double> { 25d, 25d, 20d, 20d }),
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        RowDefinitions =
                        {
                            new RowDefinition
                            {
                                Height = GridLength.Auto
                            },
                            #region Access Code Labels
                            new RowDefinition
                            {
                                Height = GridLength.Auto
                            },
                            #endregion Access Code Labels

                            #region Spacer
                            new RowDefinition
                            {
                                Height = GridLength.Auto
                            },
                            #endregion Spacer

                            #region Keys
                            new RowDefinition
                            {
                                Height = GridLength.Auto
                            },
                            #endregion Keys

                            #region Keypad
                            new RowDefinition
                            {
                                Height = GridLength.Star
                            }
                            #endregion Keypad
                        }
                    };
                    // Rows top to bottom are the title, the code digits, the search hint, the
                    // search button and the keypad in the star row. OnKeypadGridSizeChanged later
                    // reaches this grid as the keypad's Parent.
                    _contentGrid.Children.Add(DescriptionTitle, 0, 0);
                    _contentGrid.Children.Add(AccessCodeGrid, 0, 1);
                    _contentGrid.Children.Add(SearchDescription, 0, 2);
                    _contentGrid.Children.Add(SearchDevicesButton, 0, 3);

                    _contentGrid.Children.Add(KeypadGrid, 0, 4);
                }

                return _contentGrid;
            }
        }

        /// <summary>
        /// Reuses the base page's cancel button once and caches it. Setting both size requests to
        /// -1 clears any explicit size, so the button sizes to its content and is centred.
        /// </summary>
        protected override HyperlinkButton CancelButton
        {

            get
            {

                if (_cancelButton == null)
                {
                    _cancelButton = base.CancelButton;
                    _cancelButton.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    _cancelButton.HeightRequest = -1;
                    _cancelButton.WidthRequest = -1;
                }


                return _cancelButton;
            }
        }

        /// <summary>
        /// Offers a way out of PIN entry. A click shows a busy popup, replaces the main page with a
        /// navigation page rooted at DiscoveryPage2, closes all popups and finally clears
        /// Settings.Current.WorkflowConnection.
        /// </summary>
        private Button SearchDevicesButton
        {

            get
            {

                if (this.searchDevicesButton == null)
                {
                    var size = SharelinkApp.Font.GetNamedSize(typeof(Label), new List<NamedSize>() { NamedSize.Large, NamedSize.Large, NamedSize.Medium, NamedSize.Medium });
                    this.searchDevicesButton = new Button
                    {
                        FontSize = size,
                        Text = "SEARCH NEARBY DEVICES",
                        TextColor = Color.FromHex("#0053AD"),
                        WidthRequest = SharelinkApp.Size.GetSize(115d, 200d),
                        HeightRequest = SharelinkApp.Size.GetSize(45d, 65d),

                        BorderWidth = 0,
                        BorderColor = Color.Transparent,
                        BackgroundColor = Color.White
                    };
                    searchDevicesButton.Clicked += async (s, e) =>
                    {
                        // The busy page is stored on SharelinkApp as well as pushed, so code
                        // outside this handler can find and remove it.
                        SharelinkApp.BusyPage = new PopupBusyIndicatorPage(ViewModel, new ProgressBusyMessage { Text = "Nearby devices..." });
                        await NavigationService.PushPopupAsync(SharelinkApp.BusyPage);
                        await NavigationService.SetMainPage(Navigation, new AppNavigationPage(new DiscoveryPage2()));
                        await NavigationService.PopAllPopupAsync();
                        // The flag is cleared only after the page swap and the popup removal have
                        // both been awaited.
                        Settings.Current.WorkflowConnection = false;
                    };
                }
                return this.searchDevicesButton;
            }
        }

        /// <summary>
        /// Shows only an image with empty text. It is added to KeypadGrid at the bottom-right cell
        /// and, in CreateView, bound to the Delete key's command.
        /// </summary>
        protected Button BackspaceButton
        {

            get
            {

                if (backspaceButton == null)
                {

                    backspaceButton = new Xamarin.Forms.Button
                    {
                        Text = String.Empty,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        BorderWidth = 1d,
                        BorderColor = Color.LightGray,
                        BackgroundColor = Color.White,
                        TextColor = Color.DarkGray,
                        CornerRadius = 5,
                        ImageSource = "icn_backspace_delete.png"
                    };
                }

                return backspaceButton;
            }
        }

        /// <summary>
        /// A 3-column by 4-row phone-style keypad: 1 2 3 / 4 5 6 / 7 8 9 / blank 0 backspace. Its
        /// rows and columns start as Star and are made fixed and square once the grid is first
        /// measured.
        /// </summary>
        private Grid KeypadGrid
        {

            get
            {

                if (_keypadGrid == null)
                {

                    _keypadGrid = new Grid
                    {
                        ColumnSpacing = SharelinkApp.Size.GetSize(new List<double> { 20d, 20d, 10d, 10d }),
                        RowSpacing = SharelinkApp.Size.GetSize(new List<double> { 20d, 20d, 10d, 10d }),
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        ColumnDefinitions = {
                            new ColumnDefinition
                            {
                                Width = GridLength.Star
                            },
                            new ColumnDefinition
                            {
                                Width = GridLength.Star
                            },
                            new ColumnDefinition
                            {
                                Width = GridLength.Star
                            }
                        },
                        RowDefinitions = {
                            new RowDefinition
                            {
                                Height = GridLength.Star
                            },
                            new RowDefinition
                            {
                                Height = GridLength.Star
                            },
                            new RowDefinition
                            {
                                Height = GridLength.Star
                            },
                            new RowDefinition
                            {
                                Height = GridLength.Star
                            }
                        }
                    };
                    // Layout sizes are unknown here, so square sizing is deferred to the first
                    // SizeChanged that reports a real child size.
                    _keypadGrid.SizeChanged += OnKeypadGridSizeChanged;

                    // Each lookup throws KeyNotFoundException unless CreateView added a button for
                    // that digit, so the view model's keypad must contain every value from 0 to 9.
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
        /// Turns the star keypad into fixed square cells once. Example: first child 120 wide and 90
        /// high, AccessCodeGrid 400 wide, GetSize returning 20 gives min((400 * 0.8 - 20) / 3,
        /// min(120, 90)) = min(100, 90) = 90. Every row and column becomes 90 units, and the grid
        /// is then centred horizontally.
        /// </summary>
        private void OnKeypadGridSizeChanged(object sender, EventArgs e)
        {
            // The handler is only attached to _keypadGrid, so the sender is that grid.
            var grid = sender as Grid;
            Double width = 0;
            Double height = 0;

            if (grid.Children.Count > 0)
            {
                width = grid.Children[0].Width;
                height = grid.Children[0].Height;
            }

            // Xamarin.Forms views report a width and height of -1 before layout. Returning here
            // keeps the handler attached until a later size change carries real numbers.
            if (width <= 0 || height <= 0)
            {
                return;
            }

            // Detaching before resizing matters because changing the row and column sizes raises
            // SizeChanged again; without this the cells would be recomputed from their own new
            // size.
            grid.SizeChanged -= OnKeypadGridSizeChanged;

            // The first term fits three cells into 80 percent of the code display's width, less a
            // device-dependent allowance from GetSize; the second keeps a cell no bigger than the
            // current first button.
            Double buttonSize = Math.Min((AccessCodeGrid.Width * 0.8 - SharelinkApp.Size.GetSize(20d, 40d)) / 3, Math.Min(width, height));

            foreach (RowDefinition r in grid.RowDefinitions)
            {
                r.Height = new GridLength(buttonSize);
            }

            foreach (ColumnDefinition c in grid.ColumnDefinitions)
            {
                c.Width = new GridLength(buttonSize);
            }

            grid.HorizontalOptions = LayoutOptions.CenterAndExpand;
            // The keypad's parent is ContentGrid, whose rows are vertically centred now that the
            // keypad has a fixed height.
            var contentGrid = grid.Parent as Grid;
            contentGrid.VerticalOptions = LayoutOptions.CenterAndExpand;
        }
        #endregion Properties


        #region Styles


        /// <summary>
        /// With no placeholder text and the title set to ENTER CODE below, the base page's own text
        /// entry hint stays blank.
        /// </summary>
        protected override String PlaceholderText => String.Empty;

        protected override String TitleText => "ENTER CODE";
        #endregion Styles

        #region Methods

        /// <summary>
        /// Each digit button shows, runs and passes its view model's own Text, Command and Value
        /// through bindings, so a tap executes that key's command with its digit as the parameter.
        /// </summary>
        private ExtendedButton CreateNumberButton(IAccessCodeButton viewModel)
        {
            ExtendedButton button = new ExtendedButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BorderWidth = 1d,
                BorderColor = Color.Black,
                BackgroundColor = Color.White,
                TextColor = Color.Black,
                CornerRadius = 5,
                FontFamily = "OpenSans-Regular",
                FontSize = SharelinkApp.Font.GetNamedSize(typeof(Button), NamedSize.Large, NamedSize.Large),

                //  Must set BindingContext before creating binding.
                BindingContext = viewModel
            };
            button.SetBinding(Button.TextProperty, "Text");
            button.SetBinding(Button.CommandProperty, "Command");
            button.SetBinding(Button.CommandParameterProperty, "Value");
            return button;
        }

        /// <summary>
        /// The marker's background follows the named property of its field (Color, as CreateView
        /// passes it), converted by the shared static converter.
        /// </summary>
        private BoxView CreateMarker(IAccessCodeField f, String binding)
        {
            BoxView b = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BindingContext = f
            };

            b.SetBinding(BoxView.BackgroundColorProperty, binding, BindingMode.Default, boxViewConverter);
            return b;
        }

        /// <summary>
        /// The binding path is given to GetLabel together with the field, and the Text binding is
        /// also set here explicitly. The label is bottom-aligned so the digit sits right above its
        /// marker.
        /// </summary>
        private SharelinkLabel CreateField(IAccessCodeField f, String binding)
        {
            SharelinkLabel l = SharelinkApp.Labels.GetLabel(binding, f, Color.Black, FontAttributes.None, SharelinkApp.Font.GetSizeByTargetIdiom(20, 40));
            l.HorizontalOptions = LayoutOptions.Center;
            l.VerticalOptions = LayoutOptions.End;
            l.HorizontalTextAlignment = TextAlignment.Center;
            l.WidthRequest = SharelinkApp.Size.GetSize(new List<Double> { 90, 90, 90, 90 });
            l.SetBinding(Label.TextProperty, binding);
            return l;
        }

        #region  Overrides

        /// <summary>
        /// The order here matters: the view model and its Completed handler come first, then the
        /// keypad, field and marker dictionaries, all before MainContent is returned and the layout
        /// getters read them.
        /// </summary>
        protected override View CreateView()
        {
            this.ViewModel = new M.AccesCodeDeviceViewModel2();
            ViewModel.Completed += ViewModel_Completed;
            BindingContext = ViewModel;

            // Sized to the whole keypad collection, which also holds the Delete and Cancel entries
            // added below.
            keypadButtonDictionary = new Dictionary<Int32, Xamarin.Forms.Button>(this.ViewModel.Keypad.Count);

            // Only keys whose Value lies between 0 and 9 become digit buttons; a repeated value
            // would make Dictionary.Add throw ArgumentException.
            foreach (IAccessCodeButton item in this.ViewModel.Keypad.Where(k => k.Value >= 0 && k.Value <= 9))
            {
                keypadButtonDictionary.Add(item.Value, CreateNumberButton(item));
            }

            // Delete and Cancel are found by key code, not by value, and their Value is then used
            // as the dictionary key, so that value must differ from every digit already added.
            var arrowConnector = this.ViewModel.Keypad.FirstOrDefault(k => k.AccessKeyCode == AccessKeyCodeType.Delete);
            var cancel = this.ViewModel.Keypad.FirstOrDefault(k => k.AccessKeyCode == AccessKeyCodeType.Cancel);

            keypadButtonDictionary.Add(arrowConnector.Value, BackspaceButton);
            keypadButtonDictionary.Add(cancel.Value, CancelButton);

            BackspaceButton.IsEnabled = true;
            // Unlike the digit buttons, no CommandParameter is bound, so the Delete command runs
            // without a value.
            BackspaceButton.BindingContext = arrowConnector;
            BackspaceButton.SetBinding(Xamarin.Forms.Button.CommandProperty, "Command");
            // Both field dictionaries are keyed by Index and are only read later, when
            // FrameContainer is built.
            keycodeFieldDictionary = new Dictionary<Int32, Label>(this.ViewModel.KeyCode.Count);

            foreach (IAccessCodeField f in ViewModel.KeyCode)
            {
                keycodeFieldDictionary.Add(f.Index, CreateField(f, "Text"));
            }

            markersDictionary = new Dictionary<Int32, BoxView>(this.ViewModel.KeyCode.Count);

            foreach (IAccessCodeField f in ViewModel.KeyCode)
            {
                markersDictionary.Add(f.Index, CreateMarker(f, "Color"));
            }
            return MainContent;
        }

        /// <summary>
        /// Left empty: on this page the code is submitted from ViewModel_Completed, not from a
        /// submit button.
        /// </summary>
        protected override void OnSubmitButtonClicked(object sender, EventArgs e)
		{

		}

        protected override void OnCancelButtonClicked(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs when the view model reports the code complete. It wraps the code in
        /// NetworkCredentials, shows a busy popup and awaits ConnectAsync. Only a false result
        /// removes the popup here; on success it is left for later steps to close.
        /// </summary>
        async void ViewModel_Completed(object sender, EventArgs e)
        {
            var credentials = new NetworkCredentials
            {
                AccessCode = ViewModel.AccessCode
            };

            SharelinkApp.BusyPage = new PopupBusyIndicatorPage(ViewModel);
            await NavigationService.PushPopupAsync(SharelinkApp.BusyPage);

            var result = await ConnectService.ConnectAsync(credentials);

            if (!result)
            {
                await NavigationService.RemovePopupPageAsync(SharelinkApp.BusyPage);
            }
        }

        /// <summary>
        /// Routes authentication outcomes. Each UI action is posted with BeginInvokeOnMainThread,
        /// so navigation and popups run on the main thread whichever thread raises the callback.
        /// Statuses not listed are ignored.
        /// </summary>
        protected override void OnAuthenticationRequired(object sender, ICredentialExtendedEventArg e)
        {

            switch (e.ConnectStatus)
            {

                // A rejected or unmatched code produces the same response: an INVALID CODE toast,
                // then a shake, which also clears the entered digits.
                case WebSocketStatus.InvalidAccessCode:
                case WebSocketStatus.AuthenticationFailed:
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        var toast = new PopupToastPage2("Code does not match any nearby ShareLink Pro devices.", "INVALID CODE");

                        await NavigationService.PushPopupAsync(toast);
                        await AnimateShake();
                    });

                    break;

                // The device needs a moderator to accept the connection, so the wait page is
                // pushed.
                case WebSocketStatus.ModeratorApprovalRequired:

                    MainThread.BeginInvokeOnMainThread(async () => { await Navigation.PushAsync(new ELSApprovalWaitPage()); });
                    break;

                case WebSocketStatus.AuthorizationRequired:
                case WebSocketStatus.PasswordRequired:
                    // A moderated device where the credentials carry the Moderator role (the role a
                    // PIN connect starts with) goes to role selection. Every other case asks for a password.
                    if (e.ActiveDevice.IsModerated && e.ActiveDevice.Credentials.Role == Role.Moderator)
                    {
                        MainThread.BeginInvokeOnMainThread(async () => { await Navigation.PushAsync(new ELSRolePage()); });
                    }
                    else
                    {
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PushAsync(new ELSPasswordPage());
                            // The active device is read after the password page is pushed; a
                            // stored password that no longer works is reported with an extra toast
                            // on top of that page.
                            if (ConnectService.GetActiveDevice().Credentials.RememberPassword)
                            {
                                var toast2 = new PopupToastPage2("Configuration has changed. Please re-enter credentials.", "Configuration Changed".ToUpper());
                                await NavigationService.PushPopupAsync(toast2);
                            }
                        });
                    }

                    break;
            }
        }

        /// <summary>
        /// Builds a compound animation from nine child animations. The loop runs for i = 0, 0.1, …
        /// about 0.8, because repeated 0.1 steps end just under 0.8. Each child moves TranslationX
        /// from a 10-unit offset back to its current value over the span i to about i + 0.1. Only i
        /// = 0 satisfies i % 2 == 0, so the first child starts at +10 and the rest at -10.
        /// </summary>
        internal async Task AnimateShake()
        {
            Int32 numberOfShakes = 10;
            Animation defaultAnim = new Animation();
            Double height = 0;
            for (Double i = 0; i <= 0.8; i = i + .1)
            {
                var shakeTrans = i % 2 == 0 ? AccessCodeGrid.TranslationX + numberOfShakes : AccessCodeGrid.TranslationX - numberOfShakes;
                var shakeAnimation = new Animation(d => AccessCodeGrid.TranslationX = d, shakeTrans, AccessCodeGrid.TranslationX);

                height += 0.1f;

                defaultAnim.Add(i, height, shakeAnimation);
            }


            // 1000 and 500 are passed as Commit's rate and length arguments, and the finish
            // callback does nothing. The name keys the animation on AccessCodeGrid.
            defaultAnim.Commit(AccessCodeGrid, "MoJo", 1000, 500, Easing.Linear, (d, b) =>
            {

            });

            // The short delay lets part of the shake play before the digits are cleared.
            await Task.Delay(250);


            await this.ViewModel.ClearKeyPad(200);
        }

        /// <summary>
        /// Clears any entered code every time the page appears, including when the user comes back
        /// from a page pushed after a failed or partial attempt.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await this.ViewModel.ClearKeyPad(200);

        }

        /// <summary>
        /// One converter instance is shared by every marker binding on every instance of this page.
        /// </summary>
        private static BoxViewBackgroundColorConverter boxViewConverter = new BoxViewBackgroundColorConverter();
        #endregion  Overrides

        #endregion Methods

    }
}
