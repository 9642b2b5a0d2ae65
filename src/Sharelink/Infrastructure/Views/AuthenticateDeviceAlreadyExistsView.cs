/*
 * Shows the wizard step for a device that is already registered. The step has a red two-line
 * heading that names the host, a fixed hint, and one 'Try Again' button. Each control is built
 * lazily by its own property on first read and then cached. The View getter pulls the controls
 * together into a five-row grid, so reading View creates the whole tree. OnAppearing fills the
 * heading from ML.Credentials.HostName each time the step is shown. The button handler wipes those
 * credentials and the text and check state of every entry in Page.Views.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

using Xamarin.Forms;

using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Lanterex.Forms.Controls;
using ImageButton = Lanterex.Forms.Controls.ImageButton;
using Sharelink.Infrastructure.Views.Controls;
using CheckedChangedEventArgs = Sharelink.Infrastructure.Views.Controls.CheckedChangedEventArgs;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Step variant that overrides the layout, button and lifecycle hooks it inherits, and adds its
    /// own heading and hint labels.
    /// </summary>
    public class AuthenticateDeviceAlreadyExistsView : AuthenticateView
    {
        #region Private Members

        private ImageButton submitButton;
        private Grid buttonsLayout;

        private string hostName = string.Empty;

        #endregion

        #region Public Members

        /// <summary>
        /// Only forwards the wizard page to the base constructor; this class keeps no state of its
        /// own beyond its lazily built controls.
        /// </summary>
        public AuthenticateDeviceAlreadyExistsView(AuthenticateWizardPage p) : base(p) { }
        /// <summary>
        /// Constant value this step reports for Index; it does not change with any state held here.
        /// </summary>
        protected override int Index => 8;
        /// <summary>
        /// This step shows no checkbox and no text entry, so both texts are empty.
        /// </summary>
        public override string RememberMeText => string.Empty;
        public override string PlaceholderText => string.Empty;

        protected override View View
        {
            get
            {
                // Built once; later reads return the same grid, so any change to this block only
                // takes effect on the first access.
                if (_view is null)
                {
                    // Row 0 stays empty as a spacer, rows 1 and 3 hold 2-unit divider lines, row 2
                    // holds the instructions and row 4 holds the button; SharelinkApp.Size.GetSize
                    // picks one of the four heights it is given.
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

                    // Lines[1], the divider placed under the instructions, is forced to red and
                    // full opacity, while Lines[0] keeps its existing styling.
                    Lines[1].BackgroundColor = Color.Red;
                    Lines[1].Opacity = 1.0;
                    // SubmitButton2 creates the button disabled; enabling it here, before
                    // ButtonsLayout is read, makes 'Try Again' usable as soon as the view exists.
                    SubmitButton2.IsEnabled = true;

                    (_view as Grid).Children.Add(Lines[0], 0, 1);
                    (_view as Grid).Children.Add(RoleInstructionsLayout, 0, 2);
                    (_view as Grid).Children.Add(Lines[1], 0, 3);
                    (_view as Grid).Children.Add(ButtonsLayout, 0, 4);

                }

                return _view;
            }
        }

        private SharelinkLabel _instructionTitleLabel;
        /// <summary>
        /// Lazily created heading with no text yet; OnAppearing sets the text because the host name
        /// is read only when the step is shown.
        /// </summary>
        private SharelinkLabel InstructionTitleLabel
        {
            get
            {
                if (_instructionTitleLabel is null)
                {
                    // Four named sizes handed to GetLabel, matching the four-value pattern used by
                    // the GetSize calls for layout.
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

                    // The only fixed text on this step; it refers to the button text set in
                    // SubmitButton2, so the two strings must stay in step.
                    _instructionDescLabel.Text = "Click 'Try Again' to enter a new Sharelink.";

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
                    // Each of the four PADDINGS entries gets 20 added on its left and right sides,
                    // e.g. an entry of (10, 5, 10, 5) becomes (30, 5, 30, 5), and GetSize chooses
                    // one of the four results.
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
        /// Single-cell grid that holds only the submit button; reading it also forces SubmitButton2
        /// to be created.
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
        /// The button is created once, so its Clicked handler is attached only once and never
        /// stacks duplicate subscriptions.
        /// </summary>
        protected override ImageButton SubmitButton2
        {
            get
            {
                if (submitButton is null)
                {
                    // Font size is resolved from four named sizes for Label, in the same four-way
                    // pattern as the other size choices.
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
        /// No checkbox is placed on this step, so checkbox changes are ignored.
        /// </summary>
        protected override void OnRememberCheckboxChanged(object sender, CheckedChangedEventArgs e) { }

        /// <summary>
        /// Resets the shared credentials to empty strings and Role.None, then empties the input of
        /// every wizard view so the next pass starts blank; this handler does not navigate by
        /// itself.
        /// </summary>
        protected override void OnSubmitButtonClicked(object sender, EventArgs e)
        {
            ML.Credentials.HostName = string.Empty;
            ML.Credentials.Password = string.Empty;
            ML.Credentials.AccessCode = string.Empty;
            ML.Credentials.Role = Role.None;

            // Loops once for each view in the wizard page and clears that view's TextView and
            // CheckBox.
            foreach (var page in Page.Views)
            {
                page.Value.TextView.Text = string.Empty;
                page.Value.CheckBox.Checked = false;
            }
        }

        internal override async Task OnDisappearing()
        {
            // Nothing to tear down; the 1 ms delay only gives the async override something to
            // await.
            await Task.Delay(1);
        }

        internal override async Task OnAppearing()
        {
            // Rebuilt on every appearance so it shows the current HostName; the \r\n splits it
            // into two lines, and an empty HostName yields Device '' already exists.
            InstructionTitleLabel.Text
                = $"Oh Snap!" +
                  "\r\n" +
                  $"Device '{ML.Credentials.HostName}' already exists";

            await Task.Delay(1);
        }

        #endregion
    }
}
