/*
 * A waiting screen shown while a moderator decides whether this device may join; ELSPasswordPage
 * pushes it when the connection reports that approval is needed. Each label, the spinner and the
 * instructions stack are built lazily on first access and cached in their backing fields. The
 * stack sits in row 1 of the bottom grid, under a fixed-height row 0 that stays empty. Cancel
 * returns to ELSPinPage, and Submit does nothing. The second title line takes the active device's
 * host name once, when that label is first built.
 */
using System;
using System.Collections.Generic;

using Sharelink.Data.Abstractions.Enums;
using Sharelink.Infrastructure.Views.Controls;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    public class ELSApprovalWaitPage : ELSWizardPage
    {
        /// <summary>
        /// Backing fields for the lazy properties below; each stays null until its property is
        /// first read, then holds the same control for the life of the page.
        /// </summary>
        private SharelinkLabel _instructionDescLabel;
        private StackLayout _roleInstructionsLayout;
        private SharelinkLabel _instructionTitleLabelLine1;
        private SharelinkLabel _instructionTitleLabelLine2;
        private ActivityIndicator busyIndicator;

        public ELSApprovalWaitPage()
        {

        }

        /// <summary>
        /// No remember-me caption is supplied for this page.
        /// </summary>
        protected override string RememberMeText
        {
            get { return string.Empty; }
        }

        protected override string PlaceholderText
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// A fixed title, unlike ELSPasswordPage, which derives its title from the credentials'
        /// role.
        /// </summary>
        protected override string TitleText
        {
            get { return "WAITING FOR APPROVAL"; }
        }

        protected override Grid BottomContent
        {
            get
            {
                // The grid is built once and stored in the inherited bottomContent field
                // (default(Grid) is null), so later reads return the same instance and its
                // children are added only once.
                if (this.bottomContent == default(Grid))
                {
                    // Row 0's height is one of four candidates (30, 30, 15, 15) picked by
                    // SharelinkApp.Size.GetSize and is left empty as a spacer; row 1 is star-sized
                    // and takes the remaining height.
                    this.bottomContent = new Grid()
                    {
                        RowSpacing = 12,
                        Padding = new Thickness(0),
                        ColumnSpacing = 0,
                        BackgroundColor = Color.White,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        RowDefinitions =
                            {
                                new RowDefinition() { Height = new GridLength( SharelinkApp.Size.GetSize(new List<double>() { 30, 30, 15, 15 }), GridUnitType.Absolute) },
                                new RowDefinition() { Height = GridLength.Star }
                            }
                    };

                    // Column 0, row 1; reading RoleInstructionsLayout here is what first builds
                    // the labels, spinner and stack.
                    this.bottomContent.Children.Add(this.RoleInstructionsLayout, 0, 1);
                }

                return this.bottomContent;
            }
        }
        /// <summary>
        /// First title line, created on first read with a fixed caption.
        /// </summary>
        private SharelinkLabel InstructionTitleLabelLine1
        {
            get
            {
                if (this._instructionTitleLabelLine1 == null)
                {
                    // Four font sizes, one per entry, handed to GetLabel in the same
                    // four-candidate pattern as the grid heights.
                    List<NamedSize> NamedFontSizes = new List<NamedSize>(){
                         NamedSize.Large,
                         NamedSize.Large,
                         NamedSize.Small,
                         NamedSize.Small,
                    };

                    // The first argument is null; the text is assigned below, after the layout
                    // options are set.
                    this._instructionTitleLabelLine1 = SharelinkApp.Labels.GetLabel(
                        null,
                        Color.FromHex("#1F282E"),
                        FontAttributes.Bold,
                        NamedFontSizes);


                    this._instructionTitleLabelLine1.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    this._instructionTitleLabelLine1.VerticalOptions = LayoutOptions.CenterAndExpand;

                    this._instructionTitleLabelLine1.HorizontalTextAlignment = TextAlignment.Center;
                    this._instructionTitleLabelLine1.VerticalTextAlignment = TextAlignment.Center;

                    this._instructionTitleLabelLine1.Text = "Attempting to Join";
                }

                return this._instructionTitleLabelLine1;
            }
        }
        /// <summary>
        /// Second title line, showing the host name of the device being joined.
        /// </summary>
        private SharelinkLabel InstructionTitleLabelLine2
        {
            get
            {
                if (this._instructionTitleLabelLine2 == null)
                {
                    List<NamedSize> NamedFontSizes = new List<NamedSize>(){
                         NamedSize.Large,
                         NamedSize.Large,
                         NamedSize.Small,
                         NamedSize.Small,
                    };

                    this._instructionTitleLabelLine2 = SharelinkApp.Labels.GetLabel(
                        null,
                        Color.FromHex("#1F282E"),
                        FontAttributes.Bold,
                        NamedFontSizes);


                    this._instructionTitleLabelLine2.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    this._instructionTitleLabelLine2.VerticalOptions = LayoutOptions.CenterAndExpand;

                    this._instructionTitleLabelLine2.HorizontalTextAlignment = TextAlignment.Center;
                    this._instructionTitleLabelLine2.VerticalTextAlignment = TextAlignment.Center;
                    // MiddleTruncation keeps the start and end of a long host name and elides the
                    // middle, so it stays on one line.
                    this._instructionTitleLabelLine2.LineBreakMode = LineBreakMode.MiddleTruncation;

                    // This needs an active device with a Model when the label is first built. The
                    // name is read once, so a later change of active device is not reflected while
                    // this page lives.
                    this._instructionTitleLabelLine2.Text = ConnectService.GetActiveDevice().Model.HostName;

                }

                return this._instructionTitleLabelLine2;
            }
        }
        /// <summary>
        /// Description line in medium and small sizes, not bold, to set it apart from the two title
        /// lines.
        /// </summary>
        private SharelinkLabel InstructionDescLabel
        {
            get
            {
                if (this._instructionDescLabel == null)
                {
                    List<NamedSize> NamedFontSizes = new List<NamedSize>(){
                         NamedSize.Medium,
                         NamedSize.Medium,
                         NamedSize.Small,
                         NamedSize.Small,
                    };

                    this._instructionDescLabel = SharelinkApp.Labels.GetLabel(
                        null,
                        Color.FromHex("#1F282E"),
                        FontAttributes.None,
                        NamedFontSizes);

                    this._instructionDescLabel.Text = "Waiting for moderator approval";

                    this._instructionDescLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    this._instructionDescLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                    this._instructionDescLabel.HorizontalTextAlignment = TextAlignment.Center;
                    this._instructionDescLabel.VerticalTextAlignment = TextAlignment.Center;

                }

                return this._instructionDescLabel;
            }
        }

        /// <summary>
        /// The spinner is enabled, running and visible from creation. Nothing in this page stops
        /// it, so it keeps spinning until the page is left.
        /// </summary>
        private ActivityIndicator BusyIndicator
        {
            get
            {
                if (this.busyIndicator == null)
                {
                    this.busyIndicator = new ActivityIndicator();
                    this.busyIndicator.IsEnabled = true;
                    this.busyIndicator.IsRunning = true;
                    this.busyIndicator.IsVisible = true;
                }
                return this.busyIndicator;
            }
        }
        /// <summary>
        /// Children appear top to bottom in the order listed. The padding takes each of the four
        /// ELSWizardPage.PADDINGS rows and adds 20 to left and right. For example, a row of (10, 5,
        /// 10, 5) becomes (30, 5, 30, 5) before GetSize picks one.
        /// </summary>
        private StackLayout RoleInstructionsLayout
        {
            get
            {
                if (this._roleInstructionsLayout == null)
                {
                    // Spacing of 50 separates each pair of children vertically.
                    this._roleInstructionsLayout = new StackLayout()
                    {
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Spacing = 50,
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness>() { new Thickness(ELSWizardPage.PADDINGS[0][0] + 20, ELSWizardPage.PADDINGS[0][1], ELSWizardPage.PADDINGS[0][2] + 20, ELSWizardPage.PADDINGS[0][3]),
                                                                                      new Thickness(ELSWizardPage.PADDINGS[1][0] + 20, ELSWizardPage.PADDINGS[1][1], ELSWizardPage.PADDINGS[1][2] + 20, ELSWizardPage.PADDINGS[1][3]),
                                                                                      new Thickness(ELSWizardPage.PADDINGS[2][0] + 20, ELSWizardPage.PADDINGS[2][1], ELSWizardPage.PADDINGS[2][2] + 20, ELSWizardPage.PADDINGS[2][3]),
                                                                                      new Thickness(ELSWizardPage.PADDINGS[3][0] + 20, ELSWizardPage.PADDINGS[3][1], ELSWizardPage.PADDINGS[3][2] + 20, ELSWizardPage.PADDINGS[3][3] )}),
                        Children =
                        {
                            this.InstructionTitleLabelLine1,
                            this.InstructionTitleLabelLine2,
                            this.InstructionDescLabel,
                            this.BusyIndicator,
                            this.CancelButton,
                        }
                    };

                    // CancelButton is inherited from the wizard page. Setting both size requests
                    // to -1 clears any fixed size, so the button sizes to its content and is
                    // centred rather than stretched.
                    this.CancelButton.WidthRequest = -1;
                    this.CancelButton.HeightRequest = -1;
                    this.CancelButton.HorizontalOptions = LayoutOptions.Center;
                }

                return this._roleInstructionsLayout;
            }
        }
        /// <summary>
        /// The page's view is the base page's MainContent.
        /// </summary>
        protected override View CreateView()
        {
            return this.MainContent;
        }

        protected override void OnSubmitButtonClicked(object sender, EventArgs e)
        {
            //nothing really happens here...just waiting for moderator approval
        }

        /// <summary>
        /// The base handler runs first, then navigation goes back to ELSPinPage, passing this
        /// page's type as well. The method is async void because it is an event handler.
        /// </summary>
        protected override async void OnCancelButtonClicked(object sender, EventArgs e)
        {
            base.OnCancelButtonClicked(sender, e);
            await this.PopToPage( typeof(ELSPinPage), typeof(ELSApprovalWaitPage));
        }

        /// <summary>
        /// The page takes no typing; unfocusing after base.OnAppearing clears whatever focus the
        /// inherited TextView has when the page shows.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

  
            this.TextView.Unfocus();
        }
    }
}
