/*
 * A wizard step where the user picks the Moderator or Participant role before connecting to a
 * device. Clicking a role button writes the role into ML.Credentials, enables Submit and fades in
 * a short description of that role. The remember checkbox is bound to the view model's
 * "RememberRole" and writes its state back to the credentials. Each time the view becomes current,
 * the form is reset from the saved credentials. Submit shows a busy popup and calls
 * ConnectDeviceService.Connect, and Cancel runs OnDisappearing and then cancels the wizard; both
 * are ignored while a fade is running or once either has started.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanterex.Forms.Controls;
using Rg.Plugins.Popup.Pages;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Plugin.Abstractions;
using Xamarin.Forms;
using static Sharelink.Infrastructure.Toolkit.Services.NavigationService;
using ImageButton = Lanterex.Forms.Controls.ImageButton;
using CheckedChangedEventArgs = Sharelink.Infrastructure.Views.Controls.CheckedChangedEventArgs;

namespace Sharelink.Infrastructure.Views
{
	public class AuthenticateRoleView : AuthenticateView
	{
		#region Constructor

		public AuthenticateRoleView(AuthenticateWizardPage p) : base(p)
		{
            // Reading View builds the grid on first access, so this line also creates the role
            // buttons, labels and layouts.
            Content = View;
		}

		#endregion

		protected override int Index => 5;
		public override string RememberMeText => "Remember Role";
		public override string PlaceholderText => string.Empty;

		ImageButton _participant;
		ImageButton _moderator;

		SharelinkLabel _instructionDescLabel;
		StackLayout _roleInstructionsLayout;
		SharelinkLabel _instructionTitleLabel;
        StackLayout _roleButtonsLayout;

		/// <summary>
		/// Once a submit or cancel has started, these latches make every later tap on either button
		/// return early. Both are cleared when the view becomes current, and the submit latch is
		/// also cleared after a failed connect.
		/// </summary>
		bool IsSubmitButtonClicked;
		bool IsCancelButtonClicked;
		bool SaveRememberRole;

		#region Overriden Properties

		internal override bool IsCurrentView
		{
			get => base.IsCurrentView;
			set
			{
				// The base setter runs first, and the reset below runs only when the view is
				// becoming current, not when it is leaving.
				base.IsCurrentView = value;

				// Clear the form once it has been loaded
				if (value)
				{
					try
					{
						Moderator.BackgroundColor = Color.Transparent;
						Participant.BackgroundColor = Color.Transparent;
						InstructionTitleLabel.Text = string.Empty;
						InstructionDescLabel.Text = string.Empty;
                        CheckBox.Checked = ML.Credentials.RememberRole;

                        // A saved role is pre-selected only if RememberRole is also true. For
                        // example, Role = Moderator with RememberRole false leaves both buttons
                        // unselected.
                        if (ML.Credentials.Role == Data.Abstractions.Enums.Role.Moderator && ML.Credentials.RememberRole)
                            Moderator.IsActivelySelected = true;
                        else
                            Moderator.IsActivelySelected = false;

                        if (ML.Credentials.Role == Data.Abstractions.Enums.Role.Participant && ML.Credentials.RememberRole)
                            Participant.IsActivelySelected = true;
                        else
                            Participant.IsActivelySelected = false;

						// Submit stays disabled until a role button is clicked, even when a
						// remembered role is already pre-selected.
						SubmitButton2.IsEnabled = false;

						IsSubmitButtonClicked = false;
						IsCancelButtonClicked = false;

						SaveRememberRole = ML.Credentials.RememberRole;
					}
					catch (Exception)
					{
                        // Do nothing
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Fades the divider line in over 100 ms, then fades the instructions out over 200 ms. The
		/// text is swapped while it is hidden, and it fades back in over 200 ms. The divider keeps
		/// opacity 1 until OnAppearing sets it back to 0.
		/// </summary>
		async Task AnimateInstructionLayout(string title, string desc)
		{
			await Lines[0].FadeTo(1, 100);
			await RoleInstructionsLayout.FadeTo(0, 200);

			InstructionTitleLabel.Text = title;
			InstructionDescLabel.Text = desc;

			await RoleInstructionsLayout.FadeTo(1, 200);
		}

		/// <summary>
		/// Both checks use the "FadeTo" animation name. The role buttons and the Submit and Cancel
		/// handlers call this to ignore input while an animation is running.
		/// </summary>
		bool IsFadeAnimationRunning()
		{
			return Lines[0].AnimationIsRunning("FadeTo") || RoleInstructionsLayout.AnimationIsRunning("FadeTo");
		}

		/// <summary>
		/// The button is created once, on first access, so its Clicked handler is attached only
		/// once. Each four-entry list is passed to GetSize or GetNamedSize, which picks one of its
		/// values.
		/// </summary>
		ImageButton Moderator
		{
			get
			{
				if (_moderator == null)
				{
					var colorPrimary = SharelinkApp.GetColor("Primary");
					var imageSize = SharelinkApp.Size.GetSize<double>(new List<double> { 40, 40, 24, 24 });

					_moderator = new ImageButton
					{
						IsActivelySelectedColor = Xamarin.Forms.Color.FromHex("#80418DDB"),
						IsNotActivelySelectedColor = Xamarin.Forms.Color.Transparent,
						BackgroundColor = Xamarin.Forms.Color.Transparent,

						BorderColor = colorPrimary,
						BorderWidth = 2,
						ImageWidthRequest = imageSize,
						ImageHeightRequest = imageSize,
						ImageSpacing = SharelinkApp.Size.GetSize<double>(new List<double> { 15, 15, 5, 5 }),
						FontSize = SharelinkApp.Font.GetNamedSize(typeof(AuthenticateRoleView), new List<NamedSize> { NamedSize.Large, NamedSize.Large, NamedSize.Micro, NamedSize.Micro }),
						TextColor = colorPrimary
					};

					_moderator.Clicked += async delegate
					{
						// A click during a fade is dropped entirely, so the role does not change
						// and Submit is not enabled.
						if (IsFadeAnimationRunning())
							return;

						SubmitButton2.IsEnabled = true;
						CheckIfPasswordNeedsToBeReset();

						ML.Credentials.Role = Data.Abstractions.Enums.Role.Moderator;
						// Selecting one role always deselects the other, so at most one button is
						// selected after a click.
						Moderator.IsActivelySelected = true;
						Participant.IsActivelySelected = false;

						await AnimateInstructionLayout("Moderators", "A moderator can accept or decline\r\nparticipants, stop shared content and\r\nremove active participants from a session.");
					};
				}

				return _moderator;
			}
		}

		ImageButton Participant
		{
			get
			{
				if (_participant == null)
				{
					var colorPrimary = SharelinkApp.GetColor("Primary");
					var imageSize = SharelinkApp.Size.GetSize<double>(new List<double> { 40, 40, 24, 24 });

					_participant = new ImageButton
					{
						IsActivelySelectedColor = Xamarin.Forms.Color.FromHex("#80418DDB"),
						IsNotActivelySelectedColor = Xamarin.Forms.Color.Transparent,
						BackgroundColor = Xamarin.Forms.Color.Transparent,

						BorderColor = colorPrimary,
						BorderWidth = 2,
						ImageWidthRequest = imageSize,
						ImageHeightRequest = imageSize,
						ImageSpacing = SharelinkApp.Size.GetSize<double>(new List<double> { 15, 15, 5, 5 }),
						FontSize = SharelinkApp.Font.GetNamedSize(typeof(AuthenticateRoleView), new List<NamedSize> { NamedSize.Large, NamedSize.Large, NamedSize.Micro, NamedSize.Micro }),
						TextColor = colorPrimary
					};

					_participant.Clicked += async delegate
					{
						if (IsFadeAnimationRunning())
							return;

						SubmitButton2.IsEnabled = true;
						CheckIfPasswordNeedsToBeReset();

						ML.Credentials.Role = Data.Abstractions.Enums.Role.Participant;
						// Reading the field directly is the same as going through the Participant
						// property here, because the field is already set when the handler runs.
						_participant.IsActivelySelected = true;
						Moderator.IsActivelySelected = false;

						await AnimateInstructionLayout("Participants", "A participant can request to join a session\r\nbut must be approved by a moderator.");
					};
				}

				return _participant;
			}
		}

		void CheckIfPasswordNeedsToBeReset()
		{
		}

		/// <summary>
		/// The grid has six rows. Rows 0 and 4 get no children and act as spacing. The divider sits
		/// in the 2-unit row 2, between the role buttons and the instructions.
		/// </summary>
		protected override View View => _view ?? (_view = new Grid
			{
				RowSpacing = 12,
				Padding = 0,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions =
				{
					new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize<double>(new List<double> { 70, 70, 35, 35 })) },
					new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize<double>(new List<double> { 225, 200, 150, 150 })) },
					new RowDefinition { Height = new GridLength(2) },
					new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize<double>(new List<double> { 135, 135, 100, 100 })) },
					new RowDefinition { Height = new GridLength(2) },
					new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize<double>(new List<double> { 70, 70, 50, 50 })) }
				},
				Children =
				{
					{ RoleButtosLayout, 0, 1 },
					{ Lines[0], 0, 2 },
					{ RoleInstructionsLayout, 0, 3 },
					{ ButtonsLayout, 0, 5 }
				}
			});

		/// <summary>
		/// The two star-width columns give the Moderator and Participant buttons equal width, and
		/// the remember checkbox sits below them.
		/// </summary>
		StackLayout RoleButtosLayout => _roleButtonsLayout ?? (_roleButtonsLayout =
			new StackLayout
			{
				Spacing = 5,
				Padding = DefaultPadding,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					new Grid()
					{
						ColumnDefinitions = new ColumnDefinitionCollection()
						{
							new ColumnDefinition { Width = GridLength.Star },
							new ColumnDefinition { Width = GridLength.Star },
						},
						ColumnSpacing = SharelinkApp.Size.GetSize<double>(new List<double> { 20, 20, 15, 15 }),
						Padding = 0,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Children =
						{
							{ Moderator, 0, 0 },
							{ Participant,  1, 0 }
						}
					},
					CheckBox
				}
			});

		SharelinkLabel InstructionTitleLabel
		{
			get
			{
				if (_instructionTitleLabel == null)
				{
					// The label starts without text. AnimateInstructionLayout fills it after a
					// role is clicked.
					_instructionTitleLabel = SharelinkApp.Labels.GetLabel(
						null,
						Color.Gray,
						FontAttributes.Bold,
						new List<NamedSize> { NamedSize.Large, NamedSize.Large, NamedSize.Small, NamedSize.Small });
					_instructionTitleLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
					_instructionTitleLabel.VerticalOptions = LayoutOptions.Start;
					_instructionTitleLabel.HorizontalTextAlignment = TextAlignment.Start;
					_instructionTitleLabel.VerticalTextAlignment = TextAlignment.Start;
				}

				return _instructionTitleLabel;
			}
		}

		SharelinkLabel InstructionDescLabel
		{
			get
			{
				if (_instructionDescLabel == null)
				{
					_instructionDescLabel = SharelinkApp.Labels.GetLabel(
						null,
						Color.Gray,
						FontAttributes.None,
						new List<NamedSize> { NamedSize.Medium, NamedSize.Medium, NamedSize.Micro, NamedSize.Micro });
					_instructionDescLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
					_instructionDescLabel.VerticalOptions = LayoutOptions.Start;
					_instructionDescLabel.HorizontalTextAlignment = TextAlignment.Start;
					_instructionDescLabel.VerticalTextAlignment = TextAlignment.Start;
				}

				return _instructionDescLabel;
			}
		}

		/// <summary>
		/// The layout starts at opacity 0, so no instructions show until the first role click fades
		/// them in. Its padding adds 20 to the left and right of the chosen PADDINGS entry. For
		/// example, an entry of (10, 5, 10, 5) becomes (30, 5, 30, 5).
		/// </summary>
		StackLayout RoleInstructionsLayout => _roleInstructionsLayout ?? (_roleInstructionsLayout = new StackLayout
		{
			Spacing = 0,
			Opacity = 0,
			Padding = SharelinkApp.Size.GetSize<Thickness>(new List<Thickness>
			{
				new Thickness(PADDINGS[0][0] + 20, PADDINGS[0][1], PADDINGS[0][2] + 20, PADDINGS[0][3]),
				new Thickness(PADDINGS[1][0] + 20, PADDINGS[1][1], PADDINGS[1][2] + 20, PADDINGS[1][3]),
				new Thickness(PADDINGS[2][0] + 20, PADDINGS[2][1], PADDINGS[2][2] + 20, PADDINGS[2][3]),
				new Thickness(PADDINGS[3][0] + 20, PADDINGS[3][1], PADDINGS[3][2] + 20, PADDINGS[3][3])
			}),
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			Children =
			{
				InstructionTitleLabel,
				InstructionDescLabel
			}
		});

		#region Overriden Methods and/or Virtual Methods

		internal override void SetBindingContext(IDiscoveredDeviceViewModel d)
		{
			// After the base class sets the new context, the binding paths below resolve against
			// d.
			base.SetBindingContext(d);

			// To prevent memory leaks or overlaps, check the content if it is null before removing any binding
			if (Content != null)
			{
				CheckBox.RemoveBinding(RememberMeCheckbox.CheckedProperty);
				Moderator.RemoveBinding(ImageButton.TextProperty);
				Moderator.RemoveBinding(ImageButton.ImageProperty);
				Participant.RemoveBinding(ImageButton.TextProperty);
				Participant.RemoveBinding(ImageButton.ImageProperty);
			}

			CheckBox.SetBinding(RememberMeCheckbox.CheckedProperty, "RememberRole");
			Moderator.SetBinding(ImageButton.TextProperty, "ModeratorButtonText");
			Moderator.SetBinding(ImageButton.ImageProperty, "ModeratorButtonImage");
			Participant.SetBinding(ImageButton.TextProperty, "ParticipantButtonText");
			Participant.SetBinding(ImageButton.ImageProperty, "ParticipantButtonImage");
		}

		/// <summary>
		/// The cancel latch is set before the first await, so a second tap during OnDisappearing is
		/// rejected. OnDisappearing deselects both roles, disables Submit and drops the checkbox
		/// binding before the wizard is cancelled.
		/// </summary>
		protected override async void OnCancelButtonClicked(object sender, EventArgs e)
		{
			// Wait for the fade animation to finish first before allowing the user to continue
			if (IsSubmitButtonClicked || IsCancelButtonClicked || IsFadeAnimationRunning())
			{
				return;
			}

			IsCancelButtonClicked = true;

			await OnDisappearing();
			Locator.Current.ConnectDeviceService.ConnectWizardVM.CancelConnectWizard();
		}

		protected override void OnRememberCheckboxChanged(object sender, CheckedChangedEventArgs e)
		{
			// This writes straight to the credentials. The value is later read when the view
			// becomes current, to decide whether the saved role is pre-selected.
			ML.Credentials.RememberRole = e.Checked;
		}

		protected override async void OnSubmitButtonClicked(object sender, EventArgs e)
		{
			// Wait for the fade animation to finish first before allowing the user to continue
			if (IsSubmitButtonClicked || IsCancelButtonClicked || IsFadeAnimationRunning())
			{
				return;
			}

			// The latch is set before any await, so taps made while the popup is being pushed are
			// rejected.
			IsSubmitButtonClicked = true;

			// The popup receives ML through an "as" cast, so it gets null if ML is not a
			// ViewModelBase.
			SharelinkApp.BusyPage = new PopupBusyIndicatorPage(ML as Plugin.Abstractions.ViewModelBase);
			await PushPopupAsync(SharelinkApp.BusyPage);

			// Connecting continues the wizard at the virtual keyboard step, carrying the current
			// view model. A failed connect removes the busy popup and unblocks Submit for another
			// try.
			if (!await Locator.Current.ConnectDeviceService.Connect(ConnectWizardViewType.PAGE_ROLE, ML))
			{
				IsSubmitButtonClicked = false;
				await Toolkit.Services.NavigationService.RemovePopupPageAsync(SharelinkApp.BusyPage);
			}
		}

        internal override async Task OnDisappearing()
		{
			// The checkbox binding is removed here, so the checkbox stops tracking "RememberRole"
			// until SetBindingContext runs again.
			ConnectAttempts = 0;
			SubmitButton2.IsEnabled = false;
			CheckBox.RemoveBinding(RememberMeCheckbox.CheckedProperty);
			Moderator.IsActivelySelected = false;
			Participant.IsActivelySelected = false;

			// This gives the method an await, so it yields once before completing.
			await Task.Delay(1);
		}

		internal override async Task OnAppearing()
		{
			await Task.Delay(1);
			// This hides the divider line again, because AnimateInstructionLayout leaves it fully
			// visible after a role click.
			Lines[0].Opacity = 0;
			Moderator.IsActivelySelected = false;
			Participant.IsActivelySelected = false;
		}

		#endregion
	}
}
