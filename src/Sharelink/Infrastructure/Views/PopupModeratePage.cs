/*
 * Builds the moderation popup. Its bottom area fits five parts into one AbsoluteLayout: a
 * session-state header, instructions, an enable button, the current moderators, and an instruction
 * footer. Each child view is created lazily by its own property and cached in a field, and the
 * first read of BottomView creates them all. The page keeps no session state of its own: text
 * color, the enable command, the moderator list, its heights and each part's visibility all come
 * from bindings to ModerateRunTimeViewModel. InvertBoolConverter shows the instructions and enable
 * button only while IsModeratedSession is false, and the moderator label and list only while it is
 * true.
 */
using Sharelink.Infrastructure.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using static Sharelink.Data.Abstractions.Models;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using Lanterex.Forms.Controls;

namespace Sharelink.Infrastructure.Views
{
    public class PopupModeratePage : ContentPageBase<ModerateRunTimeViewModel>
    {
        private ContentView _bottomView;

        private StackLayout _moderateSessionStateHeaderLayout;
        private SharelinkLabel _moderateSessionStateHeaderModerateSessionLabel;
        private SharelinkLabel _moderateSessionStateHeaderModerateOnOff;

        private SharelinkLabel _instructionsLabel;

        private ExtendedButton _enableModerateButton;

        private SharelinkLabel _currentModeratorsLabel;
        private ListView _currentModeratorsListView;

        private StackLayout _moderateInstructionsFooterLayout;
        private BoxView _separator;
        private SharelinkLabel _moderatorsInstructionsFooterTitle;
        private SharelinkLabel _moderatorsInstructionsFooterDescriptionBeforeSwitching;
        private SharelinkLabel _moderatorsInstructionsFooterDescriptionAfterSwitching;
        private SharelinkLabel _participantsInstructionsFooterDescriptionAfterSwitching;

        /// <summary>
        /// The explicit cast throws InvalidCastException if the interface is implemented by any
        /// type other than ModerateRunTimeViewModel, which the base page is typed to.
        /// </summary>
        public PopupModeratePage(IModerateRunTimeViewModel viewModel, bool isFromDiscoveryPage = false) 
            : base((ModerateRunTimeViewModel)viewModel, isFromDiscoveryPage)
        {
        }

        protected override View BottomView
        {
            get
            {
                if (_bottomView == null)
                {
                    // The padding is whichever of the four Thickness options
                    // SharelinkApp.Size.GetSize returns.
                    _bottomView = new ContentView()
                    {
                        Padding = SharelinkApp.Size.GetSize<Thickness>(new System.Collections.Generic.List<Thickness>() { new Thickness(50, 35, 50, 30), new Thickness(50, 35, 50, 30), new Thickness(20, 15, 20, 15), new Thickness(20, 15, 20, 15) }),
                        BackgroundColor = Color.White
                    };

                    // With AbsoluteLayoutFlags.All every rectangle value is proportional. Width
                    // and height are fractions of the layout, and a y of p puts the child's top at
                    // p times the height left over. Example: in an 800-unit-high layout the footer
                    // is 200 high, and y = 1 puts its top at (800 - 200) * 1 = 600, flush with the
                    // bottom.
                    var absoluteLayout = new AbsoluteLayout();
                    absoluteLayout.Children.Add(ModerateSessionStateHeaderLayout, new Rectangle(0, 0, 1, .25), AbsoluteLayoutFlags.All);
                    // The instructions, at y .33, and the button, at y .6125 (top at 600 * .6125 =
                    // 367.5 in the 800-unit example), overlap the area used by the moderator label
                    // and list. The opposite IsModeratedSession bindings keep the two pairs from
                    // showing together.
                    absoluteLayout.Children.Add(InstructionsLabel, new Rectangle(0, .33, 1, .25), AbsoluteLayoutFlags.All);
                    absoluteLayout.Children.Add(EnableModerateButton, new Rectangle(0, .6125, 1, .25), AbsoluteLayoutFlags.All);
                    // These are added after the instructions and button, so they are drawn above
                    // them where the areas overlap. In the 800-unit example the label's top is
                    // (800 - 200) * .25 = 150.
                    absoluteLayout.Children.Add(CurrentModeratorsLabel, new Rectangle(0, .25, 1, .25), AbsoluteLayoutFlags.All);
                    // Half the layout's height: in the 800-unit example it is 400 high and y = .5
                    // places it from 200 to 600.
                    absoluteLayout.Children.Add(CurrentModeratorsListView, new Rectangle(0, .50, 1, .50), AbsoluteLayoutFlags.All);
                    // The footer is added last, so it is drawn on top of any child it overlaps.
                    absoluteLayout.Children.Add(ModerateInstructionsFooterLayout, new Rectangle(0, 1, 1, .25), AbsoluteLayoutFlags.All);

                    // All of this runs inside the null check, so the layout and its children are
                    // attached only once per page.
                    _bottomView.Content = absoluteLayout;
                }

                return _bottomView;
            }
        }

        private StackLayout ModerateSessionStateHeaderLayout
        {
            get
            {
                if (_moderateSessionStateHeaderLayout == null)
                {
                    _moderateSessionStateHeaderLayout = new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.Center,
                    };

                    // Added in this order so the fixed caption comes before the bound on/off text
                    // in the centered row.
                    _moderateSessionStateHeaderLayout.Children.Add(ModerateSessionStateHeaderModerateSessionLabel);
                    _moderateSessionStateHeaderLayout.Children.Add(ModerateSessionStateHeaderModerateOnOff);
                }

                return _moderateSessionStateHeaderLayout;
            }
        }

        private SharelinkLabel ModerateSessionStateHeaderModerateSessionLabel
        {
            get
            {
                if (_moderateSessionStateHeaderModerateSessionLabel == null)
                {
                    // The caption is a fixed English string, while the state text beside it comes
                    // from SharelinkApp.Labels.
                    _moderateSessionStateHeaderModerateSessionLabel = new SharelinkLabel()
                    {
                        Text = "Moderate Session: ",
                        TextColor = Color.Black,
                        FontSize = SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Large, NamedSize.Large),
                    };
                }

                return _moderateSessionStateHeaderModerateSessionLabel;
            }
        }

        private SharelinkLabel ModerateSessionStateHeaderModerateOnOff
        {
            get
            {
                if (_moderateSessionStateHeaderModerateOnOff == null)
                {
                    // Built by SharelinkApp.Labels.GetLabel from the ModeratedSessionState key and
                    // the page's Vm, with Small and Medium passed as the named sizes.
                    _moderateSessionStateHeaderModerateOnOff = SharelinkApp.Labels.GetLabel("ModeratedSessionState",
                   Vm,
                   Color.Black,
                   FontAttributes.Bold,
                   SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Small, NamedSize.Medium));
                    // The text color follows the view model's TextColor whenever the binding
                    // supplies a value, taking the place of the Color.Black passed to GetLabel.
                    _moderateSessionStateHeaderModerateOnOff.SetBinding(Label.TextColorProperty, nameof(ModerateRunTimeViewModel.TextColor));

                    _moderateSessionStateHeaderModerateOnOff.VerticalTextAlignment = TextAlignment.Center;
                    _moderateSessionStateHeaderModerateOnOff.HorizontalTextAlignment = TextAlignment.Center;
                    // The font size is assigned again here as Large, after GetLabel was given
                    // Small and Medium.
                    _moderateSessionStateHeaderModerateOnOff.FontSize = SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Large, NamedSize.Large);
                }

                return _moderateSessionStateHeaderModerateOnOff;
            }
        }

        private SharelinkLabel InstructionsLabel
        {
            get
            {
                if (_instructionsLabel == null)
                {
                    _instructionsLabel = new SharelinkLabel()
                    {
                        Text = "To start moderating, select Enable Moderate.",
                        TextColor = Color.Black,
                        FontSize = SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Large, NamedSize.Large),

                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                    };

                    // Visible only while IsModeratedSession is false. The converter turns true
                    // into false, and any non-bool value, null included, also into false, so in
                    // those cases the label is hidden.
                    _instructionsLabel.SetBinding(IsVisibleProperty, nameof(ModerateRunTimeViewModel.IsModeratedSession), converter: new InvertBoolConverter());
                }

                return _instructionsLabel;
            }
        }

        private ExtendedButton EnableModerateButton
        {
            get
            {
                if (_enableModerateButton == null)
                {
                    // Width and height are each picked by SharelinkApp.Size.GetSize from four
                    // candidate values.
                    _enableModerateButton = new ExtendedButton()
                    {
                        TextColor = Color.White,
                        Text = "ENABLE MODERATE",
                        WidthRequest = SharelinkApp.Size.GetSize(new System.Collections.Generic.List<double>() { 300, 300, 250, 250 }),
                        HeightRequest = SharelinkApp.Size.GetSize(new System.Collections.Generic.List<double>() { 120, 120, 75, 75 }),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        FontSize = SharelinkApp.Font.GetNamedSize(typeof(Button), NamedSize.Medium, NamedSize.Medium),
                        BackgroundGradient = SharelinkApp.GetBackground()
                    };

                    // Tapping runs the view model's EnableModeratedSessionCommand. The button also
                    // follows that command's CanExecute for its enabled state.
                    _enableModerateButton.SetBinding(Button.CommandProperty, nameof(ModerateRunTimeViewModel.EnableModeratedSessionCommand));
                    // Uses the same inverted binding as the instructions label, so the button
                    // disappears once the session is moderated.
                    _enableModerateButton.SetBinding(IsVisibleProperty, nameof(ModerateRunTimeViewModel.IsModeratedSession), converter: new InvertBoolConverter());
                }

                return _enableModerateButton;
            }
        }

        private SharelinkLabel CurrentModeratorsLabel
        {
            get
            {
                if (_currentModeratorsLabel == null)
                {
                    _currentModeratorsLabel = new SharelinkLabel()
                    {
                        Text = "Current Moderators:",
                        TextColor = Color.Black,
                        FontSize = SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Large, NamedSize.Large),

                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start,
                    };

                    // A plain binding, so this label shows only while IsModeratedSession is true,
                    // the opposite of the instructions and the enable button.
                    _currentModeratorsLabel.SetBinding(IsVisibleProperty, nameof(ModerateRunTimeViewModel.IsModeratedSession));
                }

                return _currentModeratorsLabel;
            }
        }

        private ListView CurrentModeratorsListView
        {
            get
            {
                if (_currentModeratorsListView == null)
                {
                    _currentModeratorsListView = new ListView()
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.StartAndExpand,

                        MinimumHeightRequest = 50,

                        BackgroundColor = Color.White,
                        SeparatorColor = Color.Transparent
                    };

                    // Rows come from CurrentModerators, and the whole list is shown only in a
                    // moderated session.
                    _currentModeratorsListView.SetBinding(ListView.ItemsSourceProperty, nameof(ModerateRunTimeViewModel.CurrentModerators));
                    _currentModeratorsListView.SetBinding(IsVisibleProperty, nameof(ModerateRunTimeViewModel.IsModeratedSession));

                    // Row height and list height come from the view model's
                    // CurrentModeratorsRowHeight and CurrentModeratorsHeight, not from the number
                    // of items.
                    _currentModeratorsListView.SetBinding(ListView.RowHeightProperty, nameof(ModerateRunTimeViewModel.CurrentModeratorsRowHeight));
                    _currentModeratorsListView.SetBinding(HeightRequestProperty, nameof(ModerateRunTimeViewModel.CurrentModeratorsHeight));
                    var dataTemplate = new DataTemplate(typeof(TextCell));
                    // The "." path binds each cell's Text to the item itself. The text color is
                    // set once as a fixed black value, not bound.
                    dataTemplate.SetBinding(TextCell.TextProperty, ".");
                    dataTemplate.SetValue(TextCell.TextColorProperty, Color.Black);

                    _currentModeratorsListView.ItemTemplate = dataTemplate;

                    // Tapping a moderator only clears the selection so the row does not stay
                    // highlighted; no action runs. A null item is ignored.
                    _currentModeratorsListView.ItemTapped += (sender, e) =>
                    {
                        if (e.Item == null)
                        {
                            return;
                        }

                        var s = (ListView)sender;

                        s.SelectedItem = null;
                    };
                }

                return _currentModeratorsListView;
            }
        }

        private StackLayout ModerateInstructionsFooterLayout
        {
            get
            {
                if (_moderateInstructionsFooterLayout == null)
                {
                    // A vertical stack anchored to the end of its area; BottomView places it at y
                    // = 1, so it sits at the bottom.
                    _moderateInstructionsFooterLayout = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        VerticalOptions = LayoutOptions.End,
                        HorizontalOptions = LayoutOptions.Center,
                    };

                    // The separator line comes first, then the title, then the three descriptions,
                    // each with its own visibility binding.
                    _moderateInstructionsFooterLayout.Children.Add(Separator);
                    _moderateInstructionsFooterLayout.Children.Add(ModeratorsInstructionsFooterTitle);
                    _moderateInstructionsFooterLayout.Children.Add(ModeratorsInstructionsFooterDescriptionBeforeSwitching);
                    _moderateInstructionsFooterLayout.Children.Add(ModeratorsInstructionsFooterDescriptionAfterSwitching);
                    _moderateInstructionsFooterLayout.Children.Add(ParticipantInstructionsFooterDescriptionAfterSwitching);
                }

                return _moderateInstructionsFooterLayout;
            }
        }

        private BoxView Separator
        {
            get
            {
                if (_separator == null)
                {
                    // A half-unit-high light gray line at 40% opacity that marks the top of the
                    // footer.
                    _separator = new BoxView()
                    {
                        BackgroundColor = Color.LightGray,
                        Opacity = .4,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.End,
                        HeightRequest = .5
                    };
                }

                return _separator;
            }
        }

        private SharelinkLabel ModeratorsInstructionsFooterTitle
        {
            get
            {
                if (_moderatorsInstructionsFooterTitle == null)
                {
                    // Tablets get the Large named size and every other idiom gets Small; the three
                    // descriptions below use the same rule.
                    _moderatorsInstructionsFooterTitle = new SharelinkLabel()
                    {
                        Text = "Moderators",
                        FontAttributes = FontAttributes.Bold,
                        FontSize = Device.Idiom == TargetIdiom.Tablet ? SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Large, NamedSize.Large) : SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Small, NamedSize.Small)
                    };
                }

                return _moderatorsInstructionsFooterTitle;
            }
        }

        private SharelinkLabel ModeratorsInstructionsFooterDescriptionBeforeSwitching
        {
            get
            {
                if (_moderatorsInstructionsFooterDescriptionBeforeSwitching == null)
                {
                    _moderatorsInstructionsFooterDescriptionBeforeSwitching = new SharelinkLabel()
                    {
                        Text = "A moderator can accept and decline participants, stop shared content, and remove active participants from a session.",
                        FontSize = Device.Idiom == TargetIdiom.Tablet ? SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Large, NamedSize.Large) : SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Small, NamedSize.Small)
                    };

                    // Shown only before the session becomes moderated, through the inverted
                    // IsModeratedSession binding.
                    _moderatorsInstructionsFooterDescriptionBeforeSwitching.SetBinding(IsVisibleProperty, nameof(ModerateRunTimeViewModel.IsModeratedSession), converter: new InvertBoolConverter());
                }

                return _moderatorsInstructionsFooterDescriptionBeforeSwitching;
            }
        }

        private SharelinkLabel ModeratorsInstructionsFooterDescriptionAfterSwitching
        {
            get
            {
                if (_moderatorsInstructionsFooterDescriptionAfterSwitching == null)
                {
                    _moderatorsInstructionsFooterDescriptionAfterSwitching = new SharelinkLabel()
                    {
                        Text = "You can moderate this session. To turn off the moderate session, the moderator must disconnect from the device. Disconnecting from the device will end the session and disconnect all participants.",
                        FontSize = Device.Idiom == TargetIdiom.Tablet ? SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Large, NamedSize.Large) : SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Small, NamedSize.Small),
                    };

                    // Shown while the view model's IsModeratorInAModeratedSession is true.
                    _moderatorsInstructionsFooterDescriptionAfterSwitching.SetBinding(IsVisibleProperty, nameof(ModerateRunTimeViewModel.IsModeratorInAModeratedSession));
                }

                return _moderatorsInstructionsFooterDescriptionAfterSwitching;
            }
        }

        private SharelinkLabel ParticipantInstructionsFooterDescriptionAfterSwitching
        {
            get
            {
                if (_participantsInstructionsFooterDescriptionAfterSwitching == null)
                {
                    _participantsInstructionsFooterDescriptionAfterSwitching = new SharelinkLabel()
                    {
                        Text = "You are a participant in this moderate session. A moderator can accept or decline your connection to the session.",
                        FontSize = Device.Idiom == TargetIdiom.Tablet ? SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Large, NamedSize.Large) : SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Small, NamedSize.Small),
                    };

                    // Shown while IsParticipantInAModeratedSession is true. It is the
                    // participant's counterpart to the moderator text above.
                    _participantsInstructionsFooterDescriptionAfterSwitching.SetBinding(IsVisibleProperty, nameof(ModerateRunTimeViewModel.IsParticipantInAModeratedSession));
                }

                return _participantsInstructionsFooterDescriptionAfterSwitching;
            }
        }
    }

    /// <summary>
    /// A value converter that negates a bool for the IsVisible bindings on this page.
    /// </summary>
    public class InvertBoolConverter : IValueConverter
    {
        public InvertBoolConverter()
        {
        }

        /// <summary>
        /// Example: true gives false and false gives true. A string or null gives false, so a view
        /// bound through this converter stays hidden when the source is not a bool.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Boolean)
            {
                return !(bool)value;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Throws NotImplementedException, so the converter only works in bindings that never write
        /// back to the source, such as the one-way IsVisible bindings in this file.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
