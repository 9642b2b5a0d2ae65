/*
 * Builds a moderator popup page that lists pending participants, with a header row of bulk "accept
 * all" and "decline all" buttons and per-row accept and decline buttons. Every visual element is
 * created the first time its property is read and then cached in a field. Reading BottomView
 * therefore pulls in the whole tree: ButtonsLayout, PendingParticipantsLayout and NothingLabel,
 * and through them their children. Text, visibility and commands come from bindings by property
 * name, while the list's items are read directly from Vm.PendingParticipants. Vm.Init runs each
 * time the page appears and Vm.UnInit each time it disappears.
 */
using Sharelink.Infrastructure.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms;
using Sharelink.Infrastructure.Views.Controls;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Page specialised for a view model of type IPendingParticipantListViewModel; the base class
    /// supplies Vm and places BottomView.
    /// </summary>
    public class PopupPendingParticipantsPage : ModeratorContentPageBase<IPendingParticipantListViewModel>
    {
        private ContentView _bottomView;
        private Grid _buttonsLayout;
        private SharelinkLabel _pendingLabel;
        private HyperlinkButton _declineAllButton;
        private HyperlinkButton _acceptAllButton;
        private SharelinkLabel _nothingLabel;
        private StackLayout _pendingParticipantsLayout;
        private ListView _pendingParticipantsListView;

        /// <summary>
        /// Both arguments go straight to the base constructor, and isFromDiscoveryPage is false
        /// unless a caller passes true.
        /// </summary>
        public PopupPendingParticipantsPage(IPendingParticipantListViewModel viewModel, bool isFromDiscoveryPage = false) : base(viewModel, isFromDiscoveryPage: isFromDiscoveryPage)
        {
        }

        /// <summary>
        /// The stack holds, from top to bottom, the bulk-action row, the list container and the
        /// empty-state label. The list and the label each have their own visibility binding, so
        /// which one shows is decided by the bound values.
        /// </summary>
        protected override View BottomView
        {
            get
            {
                // The null check makes construction happen once, and later reads return the same
                // instance. Without it, each read would build a new tree and drop bindings already
                // set on the old one.
                if (_bottomView == null)
                {
                    _bottomView = new ContentView
                    {
                        Content = new StackLayout
                        {
                            BackgroundColor = SharelinkApp.GetColor("Accent"),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            Children =
                            {
                                ButtonsLayout,
                                PendingParticipantsLayout,
                                NothingLabel
                            }
                        }
                    };
                }
                return _bottomView;
            }
        }

        protected Grid ButtonsLayout
        {
            get
            {
                if (_buttonsLayout == null)
                {
                    _buttonsLayout = new Grid
                    {
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness> { new Thickness(25, 25, 25, 25),
                            new Thickness(25, 25, 25, 25), new Thickness(10, 10, 10, 10), new Thickness(10, 10, 10, 10) }),
                        BackgroundColor = SharelinkApp.GetColor("Accent"),
                        IsClippedToBounds = false,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Fill,
                        RowDefinitions =
                        {
                            new RowDefinition()
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition(),
                            new ColumnDefinition(),
                            new ColumnDefinition(),
                        }
                    };

                    // An Auto row takes the height of its tallest child. The star widths 1 : 1.5 :
                    // 1.5 split the space into 4 units; for 400 points left after padding and
                    // spacing, that is 100 for the label and 150 for each button.
                    _buttonsLayout.RowDefinitions[0].Height = GridLength.Auto;
                    _buttonsLayout.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                    _buttonsLayout.ColumnDefinitions[1].Width = new GridLength(1.5, GridUnitType.Star);
                    _buttonsLayout.ColumnDefinitions[2].Width = new GridLength(1.5, GridUnitType.Star);
                    // Children.Add takes the column first and then the row, so the single row
                    // reads from left to right: label, decline all, accept all.
                    _buttonsLayout.Children.Add(PendingLabel, 0, 0);
                    _buttonsLayout.Children.Add(DeclineAllButton, 1, 0);
                    _buttonsLayout.Children.Add(AcceptAllButton, 2, 0);
                }
                return _buttonsLayout;
            }
        }

        protected SharelinkLabel PendingLabel
        {
            get
            {
                if (_pendingLabel == null)
                {
                    _pendingLabel =
                        new SharelinkLabel
                        {
                            FontSize = Device.Idiom == TargetIdiom.Phone ? 12 : 20,
                            TextColor = Color.White,
                            VerticalOptions = LayoutOptions.Center,
                            Margin = SharelinkApp.Size.GetSize(new List<Thickness> { new Thickness(20, 0, 0, 0),
                                new Thickness(20, 0, 0, 0), new Thickness(10, 0, 0, 0), new Thickness(10, 0, 0, 0) })
                        };
                    // The count is formatted into the label text; for example, a
                    // PendingParticipantsCount of 3 shows "Pending (3)".
                    _pendingLabel.SetBinding(Label.TextProperty, "PendingParticipantsCount", stringFormat: "Pending ({0})");
                }
                return _pendingLabel;
            }
        }

        protected HyperlinkButton DeclineAllButton
        {
            get
            {
                if (_declineAllButton == null)
                {
                    // Width and height each come from SharelinkApp.Size.GetSize, which picks from
                    // the four listed values.
                    _declineAllButton = new HyperlinkButton
                    {
                        Text = "DECLINE ALL",
                        TextColor = Color.White,
                        WidthRequest = SharelinkApp.Size.GetSize(new List<double> { 120, 120, 35, 35 }),
                        HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 60, 60, 40, 40 }),
                        BackgroundColor = SharelinkApp.GetColor("Accent"),
                        BorderWidth = 1,
                        BorderColor = Color.White,
                        FontAttributes = FontAttributes.None,
                        VerticalOptions = LayoutOptions.Center,
                    };
                    // The command is resolved by name on the binding context, so tapping does
                    // nothing if that context has no DeclineAllCommand.
                    _declineAllButton.SetBinding(Button.CommandProperty, "DeclineAllCommand");
                    // Both bulk buttons bind to the same IsAcceptDeclineAllVisible flag, so they
                    // always show and hide together.
                    _declineAllButton.SetBinding(IsVisibleProperty, "IsAcceptDeclineAllVisible");

                    // The image binding is added only on tablets. On a phone this button stays
                    // text-only, even if the bound DeclineAllButtonImage has a value.
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        _declineAllButton.SetBinding(Button.ImageProperty, "DeclineAllButtonImage");
                    }
                }

                return _declineAllButton;
            }
        }

        protected HyperlinkButton AcceptAllButton
        {
            get
            {
                if (_acceptAllButton == null)
                {
                    // Built the same way as the decline-all button, but bound to AcceptAllCommand
                    // and AcceptAllButtonImage.
                    _acceptAllButton = new HyperlinkButton
                    {
                        Text = "ACCEPT ALL",
                        TextColor = Color.White,
                        WidthRequest = SharelinkApp.Size.GetSize(new List<double> { 120, 120, 35, 35 }),
                        HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 60, 60, 40, 40 }),
                        BackgroundColor = SharelinkApp.GetColor("Accent"),
                        BorderWidth = 1,
                        BorderColor = Color.White,
                        FontAttributes = FontAttributes.None,
                        VerticalOptions = LayoutOptions.Center,
                    };
                    _acceptAllButton.SetBinding(Button.CommandProperty, "AcceptAllCommand");
                    _acceptAllButton.SetBinding(IsVisibleProperty, "IsAcceptDeclineAllVisible");

                    // As with decline-all, the image binding applies only when the device idiom is
                    // Tablet at creation time.
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        _acceptAllButton.SetBinding(Button.ImageProperty, "AcceptAllButtonImage");
                    }
                }

                return _acceptAllButton;
            }
        }

        protected SharelinkLabel NothingLabel
        {
            get
            {
                if (_nothingLabel == null)
                {
                    // A white, centred filler that expands to take the space under the header row.
                    _nothingLabel = new SharelinkLabel
                    {
                        Text = string.Empty,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        VerticalTextAlignment = TextAlignment.Center,
                        BackgroundColor = Color.White,
                        FontSize = 20
                    };
                    // Visible when IsListEmpty is true. This flag is independent of IsVisibleList
                    // on the list container, so the view model must keep the two consistent or
                    // both can show at once.
                    _nothingLabel.SetBinding(IsVisibleProperty, "IsListEmpty");
                }
                return _nothingLabel;
            }
        }

        protected StackLayout PendingParticipantsLayout
        {
            get
            {
                if (_pendingParticipantsLayout == null)
                {
                    _pendingParticipantsLayout = new StackLayout
                    {
                        Spacing = 0,
                        Padding = 0,
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };

                    // The list view is created here, on first read of this property.
                    _pendingParticipantsLayout.Children.Add(PendingParticipantsListView);
                    // Hiding this container also hides the list inside it.
                    _pendingParticipantsLayout.SetBinding(IsVisibleProperty, "IsVisibleList");
                }
                return _pendingParticipantsLayout;
            }
        }

        protected ListView PendingParticipantsListView
        {
            get
            {
                if (_pendingParticipantsListView == null)
                {
                    // RecycleElement reuses a cell for different items while scrolling. A cell
                    // must therefore take all of its per-item content from bindings, because
                    // anything set in code would carry over to the next item.
                    _pendingParticipantsListView = new ListView(ListViewCachingStrategy.RecycleElement)
                    {
                        BackgroundColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        ItemsSource = Vm.PendingParticipants,
                        ItemTemplate = new DataTemplate(typeof(PendingParticipantViewCell)),
                        RowHeight = SharelinkApp.ViewCells.DefaultHeight,
                        SeparatorVisibility = SeparatorVisibility.None,
                        SeparatorColor = Color.Transparent
                    };
                }
                return _pendingParticipantsListView;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Init runs after the base handler on every appearance, and UnInit runs on every
            // disappearance, so the calls stay paired when the popup is shown and hidden
            // repeatedly.
            Vm.Init();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Vm.UnInit();
        }

        /// <summary>
        /// DataTemplate creates one cell per displayed row. Its binding context is the row's item,
        /// and that context flows down to the card.
        /// </summary>
        internal class PendingParticipantViewCell : ViewCell
        {
            private PendingParticipantCardContentView _card;

            public PendingParticipantViewCell()
            {
                // The stack wraps the single card and centres it vertically within the fixed row
                // height.
                var layout = new StackLayout
                {
                    BackgroundColor = Color.Transparent,
                    Spacing = 5,
                    Padding = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        Card,
                    }
                };

                // Assigning View attaches the card tree, so bindings inside the card resolve
                // against each row's item.
                View = layout;
            }

            private PendingParticipantCardContentView Card
            {
                get
                {
                    if (_card == null)
                    {
                        // Only the constructor reads Card, so each cell owns exactly one card for
                        // its lifetime.
                        _card = new PendingParticipantCardContentView();
                    }
                    return _card;
                }
            }
        }

        /// <summary>
        /// A row card in three equal columns: participant info, then a decline button, then an
        /// accept button.
        /// </summary>
        internal class PendingParticipantCardContentView : ContentView
        {
            private StackLayout _participantInfo;
            private SharelinkLabel _participantName;
            private SharelinkLabel _participantWaitTime;
            private HyperlinkButton _declineButton;
            private HyperlinkButton _acceptButton;
            private Grid _cardGrid;

            public PendingParticipantCardContentView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand;
                VerticalOptions = LayoutOptions.StartAndExpand;
                // Setting Content here builds the grid, and through it the labels and buttons.
                Content = CardGrid;

            }

            public Grid CardGrid
            {
                get
                {
                    if (_cardGrid == null)
                    {
                        _cardGrid = new Grid
                        {
                            HeightRequest = 78,
                            BackgroundColor = Color.White,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            ColumnSpacing = SharelinkApp.Size.GetSize(10, 20),
                            RowSpacing = 0,
                            Padding = SharelinkApp.Size.GetSize(new List<Thickness> { new Thickness(20, 0, 20, 0),
                                new Thickness(20, 0, 20, 0), new Thickness(10, 0, 10, 0), new Thickness(10, 0, 10, 0) }),
                            ColumnDefinitions = new ColumnDefinitionCollection
                            {
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            }
                        };
                        _cardGrid.Children.Add(ParticipantInfoLayout, 0, 0);
                        _cardGrid.Children.Add(DeclineButton, 1, 0);
                        _cardGrid.Children.Add(AcceptButton, 2, 0);
                        // Opacity follows the item's Relationship property, mapped through
                        // DiscoveryFilterContainer.NotReachableConverter. The binding is one-way,
                        // so the converter is used only from item to view.
                        _cardGrid.SetBinding(OpacityProperty, "Relationship", BindingMode.OneWay, converter: DiscoveryFilterContainer.NotReachableConverter);
                    }
                    return _cardGrid;
                }
            }

            protected StackLayout ParticipantInfoLayout
            {
                get
                {
                    if (_participantInfo == null)
                    {
                        _participantInfo = new StackLayout
                        {
                            Spacing = 0,
                            Padding = 0,
                            BackgroundColor = Color.Transparent,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                        };
                        // The name goes above the wait time, stacked with no spacing between them.
                        _participantInfo.Children.Add(ParticipantName);
                        _participantInfo.Children.Add(ParticipanWaitTime);
                    }
                    return _participantInfo;
                }
            }

            private SharelinkLabel ParticipantName
            {
                get
                {
                    if (_participantName == null)
                    {
                        // The label comes from SharelinkApp.Labels.GetLabel with the
                        // ParticipantName path, black text and no font attributes.
                        _participantName = SharelinkApp.Labels.GetLabel("ParticipantName", Color.Black, FontAttributes.None);
                        _participantName.VerticalOptions = LayoutOptions.CenterAndExpand;
                        // MiddleTruncation keeps the start and end of a long name and puts an
                        // ellipsis in the middle.
                        _participantName.LineBreakMode = LineBreakMode.MiddleTruncation;
                    }
                    return _participantName;
                }
            }

            private SharelinkLabel ParticipanWaitTime
            {
                get
                {
                    if (_participantWaitTime == null)
                    {
                        // The wait-time label uses the HumanizedWaitingTime path in gray, shown
                        // beneath the name.
                        _participantWaitTime = SharelinkApp.Labels.GetLabel("HumanizedWaitingTime", Color.Gray, FontAttributes.None);
                        _participantWaitTime.VerticalOptions = LayoutOptions.CenterAndExpand;
                        _participantWaitTime.LineBreakMode = LineBreakMode.MiddleTruncation;
                    }
                    return _participantWaitTime;
                }
            }

            protected HyperlinkButton DeclineButton
            {
                get
                {
                    if (_declineButton == null)
                    {
                        // Width and height come from SharelinkApp.Size.GetSize. Both heights are
                        // 45 whichever value is chosen.
                        _declineButton = new HyperlinkButton
                        {
                            Text = "DECLINE",
                            TextColor = SharelinkApp.GetColor("Accent"),
                            WidthRequest = SharelinkApp.Size.GetSize(new List<double> { 120, 120, 75, 75 }),
                            HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 45, 45, 45, 45 }),
                            BackgroundColor = Color.White,
                            FontAttributes = FontAttributes.Bold,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center
                        };
                        // This resolves on the row item, so each row's button runs that
                        // participant's DeclineCommand and not the page-level DeclineAllCommand.
                        _declineButton.SetBinding(Button.CommandProperty, "DeclineCommand");
                    }

                    return _declineButton;
                }
            }

            protected HyperlinkButton AcceptButton
            {
                get
                {
                    if (_acceptButton == null)
                    {
                        // Unlike the decline button, this one has a one-point accent border, which
                        // is the only visual difference between the two.
                        _acceptButton = new HyperlinkButton
                        {
                            Text = "ACCEPT",
                            TextColor = SharelinkApp.GetColor("Accent"),
                            WidthRequest = SharelinkApp.Size.GetSize(new List<double> { 120, 120, 75, 75 }),
                            HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 45, 45, 45, 45 }),
                            BackgroundColor = Color.White,
                            FontAttributes = FontAttributes.Bold,
                            BorderWidth = 1,
                            BorderColor = SharelinkApp.GetColor("Accent"),
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center
                        };
                        // Bound on the row item like the decline button, so each tap acts on that
                        // row's own AcceptCommand.
                        _acceptButton.SetBinding(Button.CommandProperty, "AcceptCommand");
                    }

                    return _acceptButton;
                }
            }


        }
    }
}
