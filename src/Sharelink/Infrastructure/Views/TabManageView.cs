/*
 * Builds the manage tab: three stacked buttons that open popup pages for pending participants,
 * connected participants or content. The constructor works out one screen-dependent size set and
 * creates every button from it. It binds the pending button's badge to the manage tab view model's
 * waiting list length, records each button's element Id and creates the three list view models.
 * Once the base class receives a MediaOptionPageViewModel as binding context, it calls
 * InitializeView, which builds the stack layout once and sets it as Content. All clicks go through
 * one handler, which matches the sender's Id against the recorded Ids.
 */
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Plugin;
using Sharelink.Plugin.Utility;
using System;
using System.Linq;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    internal class TabManageView : TabOptionViewBase
    {
        private StackLayout _mainContent;
        private MediaOptionPageViewModel _mediaOptionPageViewModel;
        /// <summary>
        /// The three buttons share one size set and one click handler; their ImageButton Ids,
        /// stored next, tell that handler which button was pressed.
        /// </summary>
        private BadgeImageButtonRelativeLayout _btnPendingParticipants, _btnConnectedgParticipants, _btnManageContent;
        private Guid _idBtnPendingParticipants, _idBtnConnectedgParticipants, _idBtnManageContent;
        private ManageTabViewModel _manageTabViewModel;

        /// <summary>
        /// These list view models live as long as the view, so each popup receives the same
        /// instance every time it is opened and keeps its state between openings.
        /// </summary>
        private PendingParticipantListViewModel _pendingParticipantListVM;
        private ConnectedParticipantListViewModel _connectedParticipantListVM;
        private ManageContentGroupedListViewModel _manageContentGroupedListVM;

        public TabManageView(MediaOptionPageViewModel mediaOptionPageViewModel)
        {
            _mediaOptionPageViewModel = mediaOptionPageViewModel;
            // Computed once and passed to every button, so all three get the same label width,
            // height and font size.
            var btnParams = GetButtonLayoutKeyParams();
            _btnPendingParticipants = CreateActionButton(btnParams);
            _btnPendingParticipants.ImageButton.ButtonLabel.Text = "Pending Participants";
            _btnPendingParticipants.ImageButton.ButtonImage.Source = "pending_participants.png";
            _btnPendingParticipants.BadgeLabel.BorderColor = Color.White;
            _btnPendingParticipants.BadgeLabel.BackgroundColor = SharelinkApp.GetColor("Red");
            _btnPendingParticipants.BadgeTextColor = Color.White;
            _btnPendingParticipants.CircleShape = CircleLabelShape.Lower;
            // The manage tab's view model is looked up by its tab type; if it is missing or of
            // another type this is null and the badge binding has no source.
            _manageTabViewModel = _mediaOptionPageViewModel.TabCollection.FirstOrDefault(t => t.MediaTabOptionId == Data.Abstractions.MediaTabOptionType.Manage) as ManageTabViewModel;
            // BadgeText follows WaitingListLength on the manage tab view model, so the pending
            // count shown on the badge updates with it; only this button has a styled and bound
            // badge.
            _btnPendingParticipants.SetBinding(BadgeImageButtonRelativeLayout.BadgeTextProperty, new Binding { Path = "WaitingListLength", Source = _manageTabViewModel, Mode = BindingMode.Default });
            // Element Ids are Guids assigned per element, which lets the click handler tell the
            // buttons apart without comparing captions.
            _idBtnPendingParticipants = _btnPendingParticipants.ImageButton.Id;
            _btnConnectedgParticipants = CreateActionButton(btnParams);
            _btnConnectedgParticipants.ImageButton.ButtonLabel.Text = "Connected Participants";
            _btnConnectedgParticipants.ImageButton.ButtonImage.Source = "connected_participants.png";
            _idBtnConnectedgParticipants = _btnConnectedgParticipants.ImageButton.Id;

            _btnManageContent = CreateActionButton(btnParams);
            _btnManageContent.ImageButton.ButtonLabel.Text = "Manage Content";
            _btnManageContent.ImageButton.ButtonImage.Source = "manage_content.png";
            _idBtnManageContent = _btnManageContent.ImageButton.Id;
            InitializeViewModels();
        }

        private void InitializeViewModels()
        {
            _pendingParticipantListVM = new PendingParticipantListViewModel();
            _connectedParticipantListVM = new ConnectedParticipantListViewModel();
            _manageContentGroupedListVM = new ManageContentGroupedListViewModel();
        }

        private BadgeImageButtonRelativeLayout CreateActionButton(ButtonLayoutKeyParams btnParams)
        {
            // Width and height come from measuring the "Connected Participants" caption at the
            // chosen font size, so every button gets the same label box.
            var actionButton = new BadgeImageButtonRelativeLayout(btnParams.LabelHeight, btnParams.LabelWidth, btnParams.LabelFontSize, true);
            actionButton.VerticalOptions = LayoutOptions.Start;
            actionButton.DecorativeBox.GradientSteps = new Color[] { SharelinkApp.GetColor("NormalButtonStartColor"), SharelinkApp.GetColor("NormalButtonEndColor") };
            actionButton.DecorativeBox.BorderColor = SharelinkApp.GetColor("ButtonBorder");
            // The border scales with the label height: a label height of 40 gives a border width
            // of 3.
            actionButton.DecorativeBox.BorderWidth = 0.075 * btnParams.LabelHeight;
            actionButton.ImageButton.ButtonLabel.TextColor = Color.White;
            // Every button subscribes the same handler; the popup to open is decided there by
            // comparing Ids.
            actionButton.ImageButton.Clicked += ImageButton_Clicked;
            return actionButton;
        }

        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            // The handler is attached to each button's ImageButton, so sender is that element; an
            // Id matching none of the three stored Ids falls through and nothing is pushed.
            var button = sender as ImageButtonStackLayout;
            if (button.Id == _idBtnPendingParticipants)
            {
                // Pushes the popup onto the main page's navigation stack with the shared view
                // model; the push is awaited, so the handler finishes only after navigation
                // completes.
                await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new PopupPendingParticipantsPage(PendingParticipantListVM, false), true);
            }
            else if (button.Id == _idBtnConnectedgParticipants)
            {
                await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new PopupConnectedParticipantsPage(ConnectedParticipantListVM, false), true);
            }
            else if (button.Id == _idBtnManageContent)
            {
                await NavigationService.PushAsync(Application.Current.MainPage.Navigation, new PopupManageContentPage(ManageContentGroupedListVM, false), true);
            }
        }

        private PendingParticipantListViewModel PendingParticipantListVM
        {
            get
            {
                // Creates the view model on first access when the field is null; otherwise it
                // returns the instance made in InitializeViewModels.
                if (_pendingParticipantListVM == null)
                {
                    _pendingParticipantListVM = new PendingParticipantListViewModel();
                }
                return _pendingParticipantListVM;
            }
        }

        private ConnectedParticipantListViewModel ConnectedParticipantListVM
        {
            get
            {
                if (_connectedParticipantListVM == null)
                {
                    _connectedParticipantListVM = new ConnectedParticipantListViewModel();
                }
                return _connectedParticipantListVM;
            }
        }

        private ManageContentGroupedListViewModel ManageContentGroupedListVM
        {
            get
            {
                if (_manageContentGroupedListVM == null)
                {
                    _manageContentGroupedListVM = new ManageContentGroupedListViewModel();
                }
                return _manageContentGroupedListVM;
            }
        }

        public override void InitializeView()
        {
            // The base class calls this once a MediaOptionPageViewModel binding context arrives;
            // the constructor has already created the buttons, so MainContent can be built from
            // them.
            this.Content = MainContent;
        }

        private StackLayout MainContent
        {
            get
            {
                // Built once; later calls return the same layout with the same three children.
                if (_mainContent == null)
                {
                    // Spacing and top padding scale with the manage button's HeightRequest. With a
                    // height of 100, the buttons sit 40 apart and the first one starts 60 below
                    // the top.
                    _mainContent = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Spacing = 0.4 * _btnManageContent.HeightRequest,
                        BackgroundColor = SharelinkApp.GetColor("PrimaryDark"),
                        Padding = new Thickness(0, 0.6 * _btnManageContent.HeightRequest, 0, 0)
                    };

                    // Children are added in display order from top to bottom: pending, connected,
                    // content.
                    _mainContent.Children.Add(_btnPendingParticipants);
                    _mainContent.Children.Add(_btnConnectedgParticipants);
                    _mainContent.Children.Add(_btnManageContent);
                }
                return _mainContent;
            }
        }

        private ButtonLayoutKeyParams GetButtonLayoutKeyParams()
        {
            ButtonLayoutKeyParams result = new ButtonLayoutKeyParams();
            // The size is chosen from the smaller screen side in device-independent units, so
            // turning the device does not change the result.
            var smallerScreenDimension = CrossDisplay.Current.SmallerScreenDimensionInDip;
            double buttonFontSize = 0;
            if (Device.Idiom != TargetIdiom.Tablet)
                buttonFontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button));
            else
                buttonFontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
            // Bands map the smaller side to a label font size: 1000 and up, and 834 to 999, both
            // give 26; 684 to 833 gives 24; 480 to 683 gives 22; 400 to 479 gives 18; 340 to 399
            // gives 16; 300 to 339 gives 14. For example, a side of 600 falls in the 480 band and
            // gets 22.
            if (smallerScreenDimension >= 1000)
            {
                result.LabelFontSize = 26;
                // The caption is measured with no width limit at the chosen font size; Item1
                // becomes the label width and Item2 its height.
                var labelTextSize = CrossUtility.Current.TextToolkit.GetTextSize("Connected Participants", Double.MaxValue, result.LabelFontSize);
                result.LabelWidth = labelTextSize.Item1;
                result.LabelHeight = labelTextSize.Item2;
            }
            else if (smallerScreenDimension >= 834 && smallerScreenDimension < 1000)
            {
                result.LabelFontSize = 26;
                var labelTextSize = CrossUtility.Current.TextToolkit.GetTextSize("Connected Participants", Double.MaxValue, result.LabelFontSize);
                result.LabelWidth = labelTextSize.Item1;
                result.LabelHeight = labelTextSize.Item2;
            }
            else if (smallerScreenDimension >= 684 && smallerScreenDimension < 834)
            {
                result.LabelFontSize = 24;
                var labelTextSize = CrossUtility.Current.TextToolkit.GetTextSize("Connected Participants", Double.MaxValue, result.LabelFontSize);
                result.LabelWidth = labelTextSize.Item1;
                result.LabelHeight = labelTextSize.Item2;
            }
            else if (smallerScreenDimension >= 480 && smallerScreenDimension < 684)
            {
                result.LabelFontSize = 22;
                var labelTextSize = CrossUtility.Current.TextToolkit.GetTextSize("Connected Participants", Double.MaxValue, result.LabelFontSize);
                result.LabelWidth = labelTextSize.Item1;
                result.LabelHeight = labelTextSize.Item2;
            }
            else if (smallerScreenDimension >= 400 && smallerScreenDimension < 480)
            {
                result.LabelFontSize = 18;
                var labelTextSize = CrossUtility.Current.TextToolkit.GetTextSize("Connected Participants", Double.MaxValue, result.LabelFontSize);
                result.LabelWidth = labelTextSize.Item1;
                result.LabelHeight = labelTextSize.Item2;
            }
            else if (smallerScreenDimension >= 340 && smallerScreenDimension < 400)
            {
                result.LabelFontSize = 16;
                var labelTextSize = CrossUtility.Current.TextToolkit.GetTextSize("Connected Participants", Double.MaxValue, result.LabelFontSize);
                result.LabelWidth = labelTextSize.Item1;
                result.LabelHeight = labelTextSize.Item2;
            }
            else if (smallerScreenDimension >= 300 && smallerScreenDimension < 340)
            {
                result.LabelFontSize = 14;
                var labelTextSize = CrossUtility.Current.TextToolkit.GetTextSize("Connected Participants", Double.MaxValue, result.LabelFontSize);
                result.LabelWidth = labelTextSize.Item1;
                result.LabelHeight = labelTextSize.Item2;
            }
            else
            {
                // Any value under 300, including zero, ends up in this band with the smallest
                // font.
                result.LabelFontSize = 12;
                var labelTextSize = CrossUtility.Current.TextToolkit.GetTextSize("Connected Participants", Double.MaxValue, result.LabelFontSize);
                result.LabelWidth = labelTextSize.Item1;
                result.LabelHeight = labelTextSize.Item2;
            }
            return result;
        }
    }
}
