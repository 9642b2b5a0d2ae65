/*
 * Builds the wizard step where the user picks the Moderator or Participant role before connecting.
 * Controls are created lazily by properties and arranged in one six-row grid. Tapping a role
 * button writes that role onto the active device's credentials, enables the submit button, marks
 * the chosen button and fades in a matching description. Submitting shows a busy popup and
 * connects with those credentials. Connection statuses reported to OnAuthenticationRequired then
 * route the user to an approval-wait page or a password page.
 */
namespace Sharelink.Infrastructure.Views;

using Lanterex.Forms.Controls;
using Lanterex.Platform.Net;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Services;
using Sharelink.Infrastructure.Toolkit;
using Sharelink.Infrastructure.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ImageButton = Lanterex.Forms.Controls.ImageButton;

public class ELSRolePage : ELSWizardPage
{
    #region Fields

    /// <summary>
    /// Backing array for Lines, filled on first access by the null-coalescing assignment in that
    /// property.
    /// </summary>
    private BoxView[] lines;
    private ImageButton? _participant;
    private ImageButton? _moderator;
    private Sharelink.Infrastructure.Views.Controls.SharelinkLabel? _instructionDescLabel;
    private StackLayout? _roleInstructionsLayout;
    private Sharelink.Infrastructure.Views.Controls.SharelinkLabel? _instructionTitleLabel;
    private StackLayout? _roleButtonsLayout;

    #endregion Fields

    #region Constructors

    public ELSRolePage()
    {
        
    }

    #endregion Constructors

    #region Properties

    protected override string TitleText => "SELECT ROLE";

    protected override string RememberMeText => "Remember Role";

    protected override string PlaceholderText => string.Empty;

    /// <summary>
    /// Two hidden separators with opacity 0. Only Lines[0] is placed in BottomContent (row 2), and
    /// AnimateInstructionLayout fades it in on the first role tap.
    /// </summary>
    private BoxView[] Lines => this.lines ??= new BoxView[]
    {
        new BoxView
        {
            Opacity = 0,
            BackgroundColor = SharelinkApp.GetColor ("ListSeparator"),
            HeightRequest = 1.5,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center
        },
        new BoxView
        {
            Opacity = 0,
            BackgroundColor = SharelinkApp.GetColor ("ListSeparator"),
            HeightRequest = 1.5,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center
        }
    };

    /// <summary>
    /// Six rows: 0 is a spacer, 1 holds the role buttons and checkbox, 2 the separator, 3 the role
    /// description, 4 an empty 2-unit gap and 5 the base ButtonsLayout. Each GetSize call picks one
    /// of its four values, so row 0 is 10 whichever value is chosen.
    /// </summary>
    protected override Grid BottomContent => this.bottomContent ??= new Grid
    {
        Padding = 0,
        VerticalOptions = LayoutOptions.FillAndExpand,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        RowSpacing = 12,
        RowDefinitions =
        {
            new RowDefinition
            {
                Height = SharelinkApp.Size.GetSize (new List<double> { 10, 10, 10, 10 })
            },
            new RowDefinition
            {
                Height = SharelinkApp.Size.GetSize (new List<double> { 225, 200, 150, 150 })
            },
            new RowDefinition
            {
                Height = 2
            },
            new RowDefinition
            {
                Height = SharelinkApp.Size.GetSize (new List<double> { 135, 135, 100, 100 })
            },
            new RowDefinition
            {
                Height = 2
            },
            new RowDefinition
            {
                Height = SharelinkApp.Size.GetSize (new List<double> { 70, 70, 50, 50 })
            }
        },
        Children =
        {
            { RoleButtosLayout, 0, 1 },
            { Lines[0], 0, 2 },
            { RoleInstructionsLayout, 0, 3 },
            { ButtonsLayout,0,5 }
        }
    };

    /// <summary>
    /// Stacks the two role buttons above the inherited remember-role CheckBox. It is built once and
    /// cached in _roleButtonsLayout.
    /// </summary>
    private StackLayout RoleButtosLayout
    {
        get
        {
            if (this._roleButtonsLayout is null)
            {
                this._roleButtonsLayout = new StackLayout
                {
                    Padding = DefaultPadding,
                    Spacing = 5,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        new Grid
                        {
                            // Two star-width columns split the width evenly, with Moderator on the
                            // left and Participant on the right.
                            ColumnDefinitions =
                            {
                                new ColumnDefinition
                                {
                                    Width = GridLength.Star
                                },
                                new ColumnDefinition
                                {
                                    Width = GridLength.Star
                                }
                            },
                            Padding = 0,
                            ColumnSpacing = SharelinkApp.Size.GetSize (new List<double> { 20, 20, 15, 15 }),
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Children =
                            {
                                { Moderator,0,0 },
                                { Participant,1,0 }
                            }
                        },
                        this.CheckBox
                    }
                };
            }

            return this._roleButtonsLayout;
        }
    }

    private ImageButton Moderator
    {
        get
        {
            if (this._moderator is null)
            {
                // One size is used for both image width and height, so the icon is square.
                var imageSize = SharelinkApp.Size.GetSize (new List<double> { 40, 40, 24, 24 });
                var namedSizes = new List<NamedSize> { NamedSize.Large, NamedSize.Large, NamedSize.Micro, NamedSize.Micro };
                var primaryColor = SharelinkApp.GetColor ("Primary");
                this._moderator = new ImageButton
                {
                    BackgroundColor = Color.Transparent,
                    IsActivelySelectedColor = Color.FromHex ("#80418DDB"),
                    IsNotActivelySelectedColor = Color.Transparent,
                    BorderColor = primaryColor,
                    BorderWidth = 2,
                    ImageWidthRequest = imageSize,
                    ImageHeightRequest = imageSize,
                    ImageSpacing = SharelinkApp.Size.GetSize (new List<double> { 15, 15, 5, 5 }),
                    FontSize = SharelinkApp.Font.GetNamedSize (typeof (AuthenticateRoleView), namedSizes),
                    TextColor = primaryColor,
                    Text = "MODERATOR",
                    Image = "icn_moderator_profile.png"
                };

                // The handler is attached only once, inside the null check, so repeated getter
                // calls do not stack up handlers.
                _moderator.Clicked += async (s, e) =>
                {
                    // Taps are ignored while a fade is in progress. Otherwise a second tap could
                    // change the label text while the first fade is still running.
                    if (this.IsFadeAnimationRunning())
                    {
                        return;
                    }

                    SubmitButton2.IsEnabled = true;
                    // The role is written to the credentials returned by
                    // ConnectService.GetActiveDevice(); OnSubmitButtonClicked later connects with
                    // the credentials returned by that same call.
                    var credentials = ConnectService.GetActiveDevice().Credentials;
                    credentials.Role = Role.Moderator;
                    _moderator.IsActivelySelected = true;
                    // Clears the other button so only one role appears selected. Reading
                    // Participant here creates that button if it does not exist yet.
                    Participant.IsActivelySelected = false;
                    await this.AnimateInstructionLayout ("Moderators", "A moderator can accept or decline\r\nparticipants, stop shared content and\r\nremove active participants from a session.");
                };
            }

            return _moderator;
        }
    }

    private ImageButton Participant
    {
        get
        {
            if (this._participant is null)
            {
                var imageSize = SharelinkApp.Size.GetSize (new List<double> { 40, 40, 24, 24 });
                var namedSizes = new List<NamedSize> { NamedSize.Large, NamedSize.Large, NamedSize.Micro, NamedSize.Micro };
                var primaryColor = SharelinkApp.GetColor ("Primary");
                this._participant = new ImageButton
                {
                    BackgroundColor = Color.Transparent,
                    IsActivelySelectedColor = Color.FromHex ("#80418DDB"),
                    IsNotActivelySelectedColor = Color.Transparent,
                    BorderColor = primaryColor,
                    BorderWidth = 2,
                    ImageWidthRequest = imageSize,
                    ImageHeightRequest = imageSize,
                    ImageSpacing = SharelinkApp.Size.GetSize (new List<double> { 15, 15, 5, 5 }),
                    FontSize = SharelinkApp.Font.GetNamedSize (typeof (AuthenticateRoleView), namedSizes),
                    TextColor = primaryColor,
                    Text = "PARTICIPANT",
                    Image = "icn_participant_profile.png"
                };

                // Mirror of the Moderator handler: it sets Role.Participant, selects this button,
                // clears Moderator and shows the participant text.
                _participant.Clicked += async (s, e) =>
                {
                    if (this.IsFadeAnimationRunning())
                    {
                        return;
                    }

                    SubmitButton2.IsEnabled = true;
                    var credentials = ConnectService.GetActiveDevice().Credentials;
                    credentials.Role = Role.Participant;
                    _participant.IsActivelySelected = true;
                    Moderator.IsActivelySelected = false;
                    await this.AnimateInstructionLayout ("Participants", "A participant can request to join a session\r\nbut must be approved by a moderator.");
                };
            }

            return _participant;
        }
    }

    /// <summary>
    /// Starts at opacity 0, so nothing shows until a role is tapped. Each of the four padding
    /// choices is the matching PADDINGS entry with 20 added to the left and right. For example, a
    /// base of (10,5,10,5) becomes (30,5,30,5).
    /// </summary>
    private StackLayout RoleInstructionsLayout
    {
        get
        {
            if (this._roleInstructionsLayout is null)
            {
                this._roleInstructionsLayout = new StackLayout
                {
                    Opacity = 0,
                    Spacing = 0,
                    Padding = SharelinkApp.Size.GetSize (new List<Thickness>
                    {
                        new Thickness (PADDINGS[0][0] + 20, PADDINGS[0][1], PADDINGS[0][2] + 20, PADDINGS[0][3]),
                        new Thickness (PADDINGS[1][0] + 20, PADDINGS[1][1], PADDINGS[1][2] + 20, PADDINGS[1][3]),
                        new Thickness (PADDINGS[2][0] + 20, PADDINGS[2][1], PADDINGS[2][2] + 20, PADDINGS[2][3]),
                        new Thickness (PADDINGS[3][0] + 20, PADDINGS[3][1], PADDINGS[3][2] + 20, PADDINGS[3][3])
                    }),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { this.InstructionTitleLabel, this.InstructionDescLabel }
                };
            }

            return this._roleInstructionsLayout;
        }
    }

    /// <summary>
    /// Created with null text; AnimateInstructionLayout fills it with the role name.
    /// </summary>
    private Sharelink.Infrastructure.Views.Controls.SharelinkLabel InstructionTitleLabel
    {
        get
        {
            if (this._instructionTitleLabel is null)
            {
                var namedSizes = new List<NamedSize> { NamedSize.Large, NamedSize.Large, NamedSize.Small, NamedSize.Small };
                this._instructionTitleLabel = SharelinkApp.Labels.GetLabel (null, Color.Gray, FontAttributes.Bold, namedSizes);
                _instructionTitleLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                _instructionTitleLabel.VerticalOptions = LayoutOptions.Start;
                _instructionTitleLabel.HorizontalTextAlignment = TextAlignment.Start;
                _instructionTitleLabel.VerticalTextAlignment = TextAlignment.Start;
            }

            return _instructionTitleLabel;
        }
    }

    /// <summary>
    /// Also created with null text; AnimateInstructionLayout sets the role description. The
    /// descriptions contain explicit CRLF breaks.
    /// </summary>
    private Sharelink.Infrastructure.Views.Controls.SharelinkLabel InstructionDescLabel
    {
        get
        {
            if (this._instructionDescLabel is null)
            {
                var namedSizes = new List<NamedSize> { NamedSize.Medium, NamedSize.Medium, NamedSize.Micro, NamedSize.Micro };
                this._instructionDescLabel = SharelinkApp.Labels.GetLabel (null, Color.Gray, FontAttributes.None, namedSizes);
                _instructionDescLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                _instructionDescLabel.VerticalOptions = LayoutOptions.Start;
                _instructionDescLabel.HorizontalTextAlignment = TextAlignment.Start;
                _instructionDescLabel.VerticalTextAlignment = TextAlignment.Start;
            }

            return _instructionDescLabel;
        }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Fades the separator in over 100 ms. After the first tap it is already at 1, so this step has
    /// no visible effect. The text block then fades out over 200 ms, its text is swapped while it
    /// is invisible, and it fades back in over 200 ms. The first tap therefore takes about 500 ms
    /// and later taps about 400 ms.
    /// </summary>
    private async Task AnimateInstructionLayout (string title, string desc)
    {
        await Lines[0].FadeTo (1, 100);
        await RoleInstructionsLayout.FadeTo (0, 200);
        InstructionTitleLabel.Text = title;
        InstructionDescLabel.Text = desc;
        await RoleInstructionsLayout.FadeTo (1, 200);
    }

    /// <summary>
    /// Checks the animation name that Xamarin.Forms FadeTo registers, on both elements that
    /// AnimateInstructionLayout fades. The role-button handlers use it as a reentrancy guard.
    /// </summary>
    private bool IsFadeAnimationRunning () => Lines[0].AnimationIsRunning ("FadeTo") || RoleInstructionsLayout.AnimationIsRunning ("FadeTo");

    protected override View CreateView() => MainContent;

    /// <summary>
    /// Async void event handler, so exceptions from the popup push or ConnectAsync are not returned
    /// to a caller. The busy page is stored on SharelinkApp.BusyPage before it is shown, and
    /// connecting starts only after the popup push completes.
    /// </summary>
    protected override async void OnSubmitButtonClicked (object? sender, EventArgs e)
    {
        SharelinkApp.BusyPage = new PopupBusyIndicatorPage (new MainViewModel ());
        await Toolkit.Services.NavigationService.PushPopupAsync (SharelinkApp.BusyPage, true);
        await ConnectService.ConnectAsync (ConnectService.GetActiveDevice().Credentials);
    }

    /// <summary>
    /// Statuses fall into two groups. Access, approval and authentication statuses lead to
    /// ELSApprovalWaitPage. Password statuses lead to ELSPasswordPage. Any other status is ignored
    /// here.
    /// </summary>
    protected override void OnAuthenticationRequired(object sender, ICredentialExtendedEventArg e)
    {
        if (e.ConnectStatus is WebSocketStatus.AuthenticationRequired
            or WebSocketStatus.RequestAccess
            or WebSocketStatus.ServiceAccessinDenied
            or WebSocketStatus.ModeratorApprovalRequired)
        {
            // Navigation is posted to the main thread, so this handler can be invoked from any
            // thread.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await this.Navigation.PushAsync(new ELSApprovalWaitPage());
            });
        }
        else if (e.ConnectStatus is WebSocketStatus.InvalidPassword or WebSocketStatus.PasswordRequired)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await this.Navigation.PushAsync(new ELSPasswordPage());

                // When the password was remembered, the new password page is topped with a toast
                // that cannot be dismissed by tapping outside. The toast asks the user to re-enter
                // credentials.
                if (ConnectService.GetActiveDevice().Credentials.RememberPassword)
                {
                    await Toolkit.Services.NavigationService.PushPopupAsync(new PopupToastPage2(
                        text: "Configuration has changed. Please re-enter credentials.",
                        title: "Configuration Changed".ToUpper(),
                        allowClickOff: false), true);
                }
            });
        }
    }

    /// <summary>
    /// Only RememberRole changes; the selected Role is set separately by the role buttons.
    /// </summary>
    protected override void OnRememberCheckboxChanged (object? sender, Sharelink.Infrastructure.Views.Controls.CheckedChangedEventArgs e)
    {
        var credentials = ConnectService.GetActiveDevice().Credentials;
        credentials.RememberRole = e.Checked;
    }

    protected override async void OnCancelButtonClicked(object? sender, EventArgs e)
    {
        // The base cancel behaviour runs first. The page then calls PopToPage with the PIN page
        // type and this page's type.
        base.OnCancelButtonClicked(sender, e);
        await this.PopToPage(typeof(ELSPinPage), typeof(ELSRolePage));
    }

    #endregion Methods
}
