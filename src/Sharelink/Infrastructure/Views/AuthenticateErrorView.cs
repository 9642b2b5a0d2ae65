/*
 * Shows the wizard step for a failed connection. The step has a red heading bound to the connect
 * wizard view model's Message, a description naming the device address, and one 'Try Again'
 * button. Each control is created lazily by its property and cached, and the View getter assembles
 * them into a five-row grid on first read. OnAppearing refreshes the description from ML's model
 * each time the step is shown. The heading follows the view model through a one-way binding, and
 * the button hands off to the cancel handler instead of doing work of its own.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

using Xamarin.Forms;

using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.ViewModels;
using Lanterex.Forms.Controls;
using ImageButton = Lanterex.Forms.Controls.ImageButton;
using Rg.Plugins.Popup.Extensions;
using Sharelink.Infrastructure.Views.Controls;
using CheckedChangedEventArgs = Sharelink.Infrastructure.Views.Controls.CheckedChangedEventArgs;
using Sharelink.Infrastructure.Views.Converters;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Step variant that overrides the layout, button and lifecycle hooks it inherits, and adds a
    /// bound heading and an address description.
    /// </summary>
    public class AuthenticateErrorView : AuthenticateView
    {
        #region Private Members

        private ImageButton submitButton;
        private Grid buttonsLayout;

        private string hostName = string.Empty;

        #endregion

        #region Public Members

        /// <summary>
        /// Only forwards the wizard page to the base constructor.
        /// </summary>
        public AuthenticateErrorView(AuthenticateWizardPage p) : base(p) { }
        /// <summary>
        /// Constant value this step reports for Index.
        /// </summary>
        protected override int Index => 10;
        /// <summary>
        /// This step shows no checkbox or text entry, so both texts are empty.
        /// </summary>
        public override string RememberMeText => string.Empty;
        public override string PlaceholderText => string.Empty;

        protected override View View
        {
            get
            {
                // Built once; later reads return the cached grid.
                if (_view is null)
                {
                    // Same five row heights as the already-exists step, but only rows 2 and 4
                    // receive content; rows 0, 1 and 3 stay empty as fixed gaps, so no divider
                    // lines appear.
                    _view = new Grid
                    {
                        RowSpacing = 12,
                        Padding = 0,
                        ColumnSpacing = 0,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        RowDefinitions =
                        {
                                    new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(30, 30, 15, 15))},
                                    new RowDefinition { Height = new GridLength(2) },
                                    new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(135, 135, 100, 100))},
                                    new RowDefinition { Height = new GridLength(2) },
                                    new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(70, 70, 50, 50))},
                        },
                    };

                    // The button starts disabled in SubmitButton2; enabling it here, before
                    // ButtonsLayout adds it, makes 'Try Again' active once the view exists.
                    SubmitButton2.IsEnabled = true;

                    (_view as Grid).Children.Add(RoleInstructionsLayout, 0, 2);
                    (_view as Grid).Children.Add(ButtonsLayout, 0, 4);
                }

                return _view;
            }
        }

        private SharelinkLabel _instructionTitleLabel;
        private SharelinkLabel InstructionTitleLabel
        {
            get
            {
                if (_instructionTitleLabel is null)
                {
                    var sizes = new List<NamedSize> {
                                    NamedSize.Large,
                                    NamedSize.Large,
                                    NamedSize.Small,
                                    NamedSize.Small,
                            };

                    _instructionTitleLabel = SharelinkApp.Labels.GetLabel(null,
                                                                          Color.Red,
                                                                          FontAttributes.Bold,
                                                                          sizes);
                    // The context is read from Locator.Current only once, when the label is first
                    // built, so the label stays tied to that ConnectWizardVM instance.
                    _instructionTitleLabel.BindingContext = Sharelink.Infrastructure.ViewModels.Locator.Current.ConnectDeviceService.ConnectWizardVM;
                    // One-way binding: changes to Message update the title, never the reverse, and
                    // the converter gets 'Connection Unsuccessful' as its parameter.
                    _instructionTitleLabel.SetBinding(Label.TextProperty, new Binding(
                                                                              path: nameof(IConnectWizardViewModel.Message),
                                                                              mode: BindingMode.OneWay,
                                                                              converter: new EmptyStringToDefaultValueConverter(),
                                                                              converterParameter: "Connection Unsuccessful"));
                    _instructionTitleLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                    _instructionTitleLabel.VerticalOptions = LayoutOptions.Start;
                    _instructionTitleLabel.HorizontalTextAlignment = TextAlignment.Start;
                    _instructionTitleLabel.VerticalTextAlignment = TextAlignment.Start;
                }

                return _instructionTitleLabel;
            }
        }

        private SharelinkLabel _instructionDescLabel;
        private SharelinkLabel InstructionDescLabel
        {
            get
            {
                // Lazily created without text; OnAppearing supplies the text each time the step is
                // shown.
                if (_instructionDescLabel is null)
                {
                    var sizes = new List<NamedSize> {
                                    NamedSize.Medium,
                                    NamedSize.Medium,
                                    NamedSize.Micro,
                                    NamedSize.Micro,
                            };

                    _instructionDescLabel = SharelinkApp.Labels.GetLabel(null,
                                                                         Color.Red,
                                                                         FontAttributes.None,
                                                                         sizes);

                    _instructionDescLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                    _instructionDescLabel.VerticalOptions = LayoutOptions.Start;
                    _instructionDescLabel.HorizontalTextAlignment = TextAlignment.Start;
                    _instructionDescLabel.VerticalTextAlignment = TextAlignment.Start;
                }
                return _instructionDescLabel;
            }
        }

        private StackLayout _roleInstructionsLayout;
        private StackLayout RoleInstructionsLayout
        {
            get
            {
                if (_roleInstructionsLayout is null)
                {
                    // Each of the four PADDINGS entries is widened by 20 on its left and right,
                    // e.g. (10, 5, 10, 5) becomes (30, 5, 30, 5), before GetSize picks one.
                    _roleInstructionsLayout = new StackLayout
                    {   
                        Spacing = 0,
                        Padding = SharelinkApp.Size.GetSize(
                                        new Thickness(PADDINGS[0][0] + 20, PADDINGS[0][1], PADDINGS[0][2] + 20, PADDINGS[0][3]),
                                        new Thickness(PADDINGS[1][0] + 20, PADDINGS[1][1], PADDINGS[1][2] + 20, PADDINGS[1][3]),
                                        new Thickness(PADDINGS[2][0] + 20, PADDINGS[2][1], PADDINGS[2][2] + 20, PADDINGS[2][3]),
                                        new Thickness(PADDINGS[3][0] + 20, PADDINGS[3][1], PADDINGS[3][2] + 20, PADDINGS[3][3])),
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand,

                        Children =
                        {
                                    InstructionTitleLabel,
                                    InstructionDescLabel,
                        },
                                        };
                }

                return _roleInstructionsLayout;
            }
        }

        /// <summary>
        /// Single-cell grid holding only the submit button; reading it creates the button if
        /// needed.
        /// </summary>
        protected override Grid ButtonsLayout
        {
            get
            {
                if (buttonsLayout is null)
                {
                    buttonsLayout = new Grid
                    {
                        BackgroundColor = Color.Transparent,
                        Padding = DefaultPadding,
                        ColumnSpacing = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,

                        Children =
                        {
                                    SubmitButton2,
                        }
                    };
                }

                return buttonsLayout;
            }
        }

        /// <summary>
        /// Created once, so the Clicked handler is subscribed a single time.
        /// </summary>
        protected override ImageButton SubmitButton2
        {
            get
            {
                if (submitButton is null)
                {
                    // Font size is resolved from four named sizes for Label, following the same
                    // four-way pattern as the layout sizes.
                    var lbl_size = SharelinkApp.Font.GetNamedSize(typeof(Label), new List<NamedSize> {
                                                                NamedSize.Large,
                                                                NamedSize.Large,
                                                                NamedSize.Medium,
                                                                NamedSize.Medium,
                    });

                    submitButton = new ImageButton
                    {
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        BorderColor = Color.Transparent,
                        BorderWidth = 0.0,
                        Image = null,
                        BackgroundGradient = SharelinkApp.GetBackground(),
                        IsEnabled = false,
                        Text = "Try Again",
                        FontSize = lbl_size,
                        HeightRequest = SharelinkApp.Size.GetSize(45, 65),
                    };

                    submitButton.Clicked += OnSubmitButtonClicked;
                }

                return submitButton;
            }
        }

        /// <summary>
        /// No checkbox exists on this step, so changes are ignored.
        /// </summary>
        protected override void OnRememberCheckboxChanged(object sender, CheckedChangedEventArgs e) { }

        /// <summary>
        /// 'Try Again' reuses the cancel path, passing CancelButton as sender and EventArgs.Empty;
        /// unlike the already-exists step, it clears no credentials or inputs here.
        /// </summary>
        protected override void OnSubmitButtonClicked(object sender, EventArgs e)
        {
            OnCancelButtonClicked(CancelButton, EventArgs.Empty);
        } 

        internal override async Task OnDisappearing()
        {
            // Nothing to release; the 1 ms delay only gives the async override an awaited task.
            await Task.Delay(1);
        }

        internal override async Task OnAppearing()
        {
            // ML?.Model?.IPAddress gives null when ML or its Model is null, so NoConnectionFor is
            // called with null instead of the lookup throwing here; this runs on every appearance
            // so the address is current.
            InstructionDescLabel.Text = Message.NoConnectionFor(ML?.Model?.IPAddress);

            await Task.Delay(1);            
        }

        #endregion
    }
}
