/*
 * Shows the waiting screen for a join that needs moderator approval. The labels, the spinner and
 * the stack that holds them are each built on first read, then kept in their fields. Reading View
 * builds the grid, which reads RoleInstructionsLayout, which in turn creates every child.
 * SetBindingContext fills in the title text after the base binding. OnDisappearing ends the
 * connect wizard, so leaving the step by any route closes the flow.
 */
using System;
using System.Collections.Generic;
using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Data.Abstractions.ViewModels;
using Xamarin.Forms;
using System.Threading.Tasks;

using Sharelink.Infrastructure.ViewModels;
using CheckedChangedEventArgs = Sharelink.Infrastructure.Views.Controls.CheckedChangedEventArgs;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Wizard step shown while a moderator approves the join: two title lines, a description, a
    /// spinner and a cancel button.
    /// </summary>
    public class AuthenticateApprovalWaitView : AuthenticateView
    {
        /// <summary>
        /// The wizard page is only passed on to the base constructor; this step keeps no reference
        /// of its own.
        /// </summary>
        public AuthenticateApprovalWaitView(AuthenticateWizardPage p) : base(p) { }

        #region static values - performance optimizations

        #endregion
        #region abstract implementation
        /// <summary>
        /// Each step returns a fixed constant here: this one returns 9, and the add-device step
        /// returns 4.
        /// </summary>
        protected override int Index => 9;
        /// <summary>
        /// Both texts are empty because this layout contains neither a remember-me checkbox nor a
        /// text entry that could show them.
        /// </summary>
        public override string RememberMeText => string.Empty;
        public override string PlaceholderText => string.Empty;

        /// <summary>
        /// These backing fields stay null until the matching property is first read, so no control
        /// exists before View is built.
        /// </summary>
        SharelinkLabel _instructionDescLabel;
        StackLayout _roleInstructionsLayout;
        SharelinkLabel _instructionTitleLabelLine1, _instructionTitleLabelLine2;
        ActivityIndicator busyIndicator;

        /// <summary>
        /// One star row under a fixed top row holds the centred instructions; built once and cached
        /// in _view.
        /// </summary>
        protected override View View => _view ?? (_view = new Grid()
        {
            Padding = 0,
            ColumnSpacing = 0,
            RowSpacing = 12,
            BackgroundColor = Color.White,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            RowDefinitions = {
                    new RowDefinition { Height = SharelinkApp.Size.GetSize<double>(new List<double> { 30, 30, 15, 15 }) },
                    new RowDefinition { Height = GridLength.Star }
                },

            Children =
            {
                { RoleInstructionsLayout, 0, 1 }
            }
        });

        /// <summary>
        /// The getter builds the label once and returns the same instance afterwards, so text set
        /// on it later is kept.
        /// </summary>
        SharelinkLabel InstructionTitleLabelLine1
        {
            get
            {
                if (_instructionTitleLabelLine1 == null)
                {
                    // There is one size per screen-size class: Large for the first two classes and
                    // Small for the last two, chosen by GetLabel.
                    var size = new System.Collections.Generic.List<NamedSize> {
                            NamedSize.Large,
                            NamedSize.Large,
                            NamedSize.Small,
                            NamedSize.Small
                    };

                    // The label is created with null text; the text is set only in
                    // SetBindingContext, so it stays empty until a device is bound.
                    _instructionTitleLabelLine1 = SharelinkApp.Labels.GetLabel(null, Color.FromHex("#1F282E"), FontAttributes.Bold, size);
                    _instructionTitleLabelLine1.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    _instructionTitleLabelLine1.VerticalOptions = LayoutOptions.CenterAndExpand;
                    _instructionTitleLabelLine1.HorizontalTextAlignment = TextAlignment.Center;
                    _instructionTitleLabelLine1.VerticalTextAlignment = TextAlignment.Center;
                }
                return _instructionTitleLabelLine1;
            }
        }

        SharelinkLabel InstructionTitleLabelLine2
        {
            get
            {
                if (_instructionTitleLabelLine2 == null)
                {
                    var size = new System.Collections.Generic.List<NamedSize> {
                            NamedSize.Large,
                            NamedSize.Large,
                            NamedSize.Small,
                            NamedSize.Small
                    };

                    _instructionTitleLabelLine2 = SharelinkApp.Labels.GetLabel(null, Color.FromHex("#1F282E"), FontAttributes.Bold, size);
                    _instructionTitleLabelLine2.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    _instructionTitleLabelLine2.VerticalOptions = LayoutOptions.CenterAndExpand;
                    _instructionTitleLabelLine2.HorizontalTextAlignment = TextAlignment.Center;
                    _instructionTitleLabelLine2.VerticalTextAlignment = TextAlignment.Center;

                    // The second title line shows the device hostname, so a long name is cut in
                    // the middle and both ends stay visible.
                    _instructionTitleLabelLine2.LineBreakMode = LineBreakMode.MiddleTruncation;
                }
                return _instructionTitleLabelLine2;
            }
        }

        /// <summary>
        /// The description is the only label whose text is fixed when it is created and never
        /// changed afterwards.
        /// </summary>
        SharelinkLabel InstructionDescLabel
        {
            get
            {
                if (_instructionDescLabel == null)
                {
                    // The description uses Medium on the first two size classes and Small on the
                    // last two, one step below the bold title lines.
                    var size = new System.Collections.Generic.List<NamedSize> {
                            NamedSize.Medium,
                            NamedSize.Medium,
                            NamedSize.Small,
                            NamedSize.Small
                    };

                    // Same colour as the title lines but without bold, so the description reads as
                    // secondary text.
                    _instructionDescLabel = SharelinkApp.Labels.GetLabel(null, Color.FromHex("#1F282E"), FontAttributes.None, size);
                    _instructionDescLabel.Text = "Waiting for moderator approval";
                    _instructionDescLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    _instructionDescLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                    _instructionDescLabel.HorizontalTextAlignment = TextAlignment.Center;
                    _instructionDescLabel.VerticalTextAlignment = TextAlignment.Center;
                }
                return _instructionDescLabel;
            }
        }
        /// <summary>
        /// The spinner is created already running and visible, and nothing in this class stops it,
        /// so it spins whenever the step is shown.
        /// </summary>
        ActivityIndicator BusyIndicator
        {
            get
            {
                if (busyIndicator == null)
                {
                    busyIndicator = new ActivityIndicator()
                    {
                        IsEnabled = true,
                        IsRunning = true,
                        IsVisible = true
                    };
                }
                return busyIndicator;
            }
        }

        /// <summary>
        /// Reading this property creates all five children in the order listed, from top to bottom,
        /// with 50 units of spacing between them.
        /// </summary>
        StackLayout RoleInstructionsLayout
        {
            get
            {
                // For example, if PADDINGS[2] is (10, 5, 10, 5), the third size class gets the
                // padding (30, 5, 30, 5).
                if (_roleInstructionsLayout == null)
                {
                    // Each size class keeps the shared PADDINGS values, plus 20 units on the left
                    // and right edges.
                    _roleInstructionsLayout = new StackLayout
                    {
                        Padding = SharelinkApp.Size.GetSize<Thickness>(new List<Thickness>
                        {
                            new Thickness(
                                PADDINGS[0][0]+20,PADDINGS[0][1],PADDINGS[0][2]+20,PADDINGS[0][3]),
                            new Thickness(
                                PADDINGS[1][0]+20,PADDINGS[1][1],PADDINGS[1][2]+20,PADDINGS[1][3]),
                            new Thickness(
                                PADDINGS[2][0]+20,PADDINGS[2][1],PADDINGS[2][2]+20,PADDINGS[2][3]),
                            new Thickness(
                                PADDINGS[3][0]+20,PADDINGS[3][1],PADDINGS[3][2]+20,PADDINGS[3][3])
                        }),
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Spacing = 50,

                        Children =
                        {
                            InstructionTitleLabelLine1,
                            InstructionTitleLabelLine2,
                            InstructionDescLabel,
                            BusyIndicator,
                            CancelButton
                        }
                    };

                    // The cancel button gets its sizing reset after it is added, so inside this
                    // stack it takes its natural size and stays centred.
                    CancelButton.WidthRequest = -1;
                    CancelButton.HeightRequest = -1;
                    CancelButton.HorizontalOptions = LayoutOptions.Center;
                }
                return _roleInstructionsLayout;
            }
        }

        #endregion

        #region internal
        /// <summary>
        /// Runs the base binding first, because the hostname label reads Vm, which that call is
        /// expected to set.
        /// </summary>
        internal override void SetBindingContext(IDiscoveredDeviceViewModel d)
        {
            base.SetBindingContext(d);
            InstructionTitleLabelLine1.Text = "Attempting to Join";
            InstructionTitleLabelLine2.Text = Vm.Device.Model.HostName;

        }
        #endregion

        #region event handlers
        /// <summary>
        /// Checkbox changes are ignored here; the empty override only satisfies the base class.
        /// </summary>
        protected override void OnRememberCheckboxChanged(object sender, CheckedChangedEventArgs e) { }

        /// <summary>
        /// Nothing is submitted here; the only action in this step is cancel.
        /// </summary>
        protected override void OnSubmitButtonClicked(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Leaving this step always ends the connect wizard.
        /// </summary>
        internal override async Task OnDisappearing()
        {
            // The 1 ms delay makes the method yield before the wizard is ended, so the caller gets
            // its task back and DoneConnectWizard runs after that.
            await Task.Delay(1);
            Locator.Current.ConnectDeviceService.ConnectWizardVM.DoneConnectWizard();
        }

        /// <summary>
        /// Appearing does no setup; the delay only gives back a task that completes after about a
        /// millisecond.
        /// </summary>
        internal override async Task OnAppearing() => await Task.Delay(1);
        #endregion
    }
}
