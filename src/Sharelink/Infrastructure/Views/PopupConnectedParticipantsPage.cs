/*
 * Builds a code-only Xamarin.Forms page that lists connected participants, with a header showing
 * the count and a button to disconnect them all. Every piece of UI is a lazily created property
 * that builds its control once, caches it in a backing field and returns the same instance on
 * later reads. BottomView pulls in the header, the list and an overlay label, and places them by
 * proportional bounds. Bindings resolve by property name against the binding context, so they
 * follow the count, visibility flags and commands without any code-behind. Each list row is a
 * recycled ViewCell holding one card whose name, opacity and disconnect command bind to the row's
 * item.
 */
using System.Collections.Generic;

using Xamarin.Forms;

using Sharelink.Infrastructure.Views.Controls;

using Sharelink.Data.Abstractions.ViewModels;
using static Sharelink.Data.Abstractions.Models;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Fills the BottomView slot of ModeratorContentPageBase with a header strip stacked over a
    /// participant list or an overlay label.
    /// </summary>
    public class PopupConnectedParticipantsPage : ModeratorContentPageBase<IConnectedParticipantListViewModel>
    {
        #region Constructor
        /// <summary>
        /// Passes isFromDiscoveryPage through to the base unchanged; callers that omit it get
        /// false.
        /// </summary>
        public PopupConnectedParticipantsPage(IConnectedParticipantListViewModel viewModel, bool isFromDiscoveryPage = false) : base(viewModel, isFromDiscoveryPage)
        {
        }
        #endregion

        #region Prototyped Layout

        /// <summary>
        /// Cache for BottomView; it stays null until the first read of the property.
        /// </summary>
        ContentView _bottomView;
        protected override View BottomView
        {
            get
            {
                if (_bottomView == null)
                {
                    // Reading ButtonsLayout, ConnectedParticipantsLayout and NothingLabel inside
                    // this initializer builds and caches them. The bound calls below then act on
                    // those same cached instances.
                    _bottomView = new ContentView
                    {
                        Content = new AbsoluteLayout
                        {
                            BackgroundColor = SharelinkApp.GetColor("Accent"),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            Children =
                            {
                                ButtonsLayout,
                                ConnectedParticipantsLayout,
                                NothingLabel
                            }
                        }
                    };
                    // With AbsoluteLayoutFlags.All every bound is proportional. Width 1 spans the
                    // full width, so x has no visible effect, and y=0 with height 0.15 pins the
                    // header to the top 15 percent. On a 600-unit-tall view the header gets 90
                    // units at the top.
                    AbsoluteLayout.SetLayoutBounds(ButtonsLayout, new Rectangle(1, 0, 1, 0.15));
                    AbsoluteLayout.SetLayoutFlags(ButtonsLayout, AbsoluteLayoutFlags.All);
                    // Height 0.85 with y=1 places the list against the bottom edge. On a 600-unit
                    // view it is 510 units tall and starts at (600 - 510) * 1 = 90, directly under
                    // the header, so the two do not overlap.
                    AbsoluteLayout.SetLayoutBounds(ConnectedParticipantsLayout, new Rectangle(1, 1, 1, 0.85));
                    AbsoluteLayout.SetLayoutFlags(ConnectedParticipantsLayout, AbsoluteLayoutFlags.All);
                    // Shares the list's exact bounds, so this label covers the same area. It was
                    // added after the list in Children, so it draws on top whenever its
                    // IsListEmpty binding makes it visible.
                    AbsoluteLayout.SetLayoutBounds(NothingLabel, new Rectangle(1, 1, 1, 0.85));
                    AbsoluteLayout.SetLayoutFlags(NothingLabel, AbsoluteLayoutFlags.All);
                }
                return _bottomView;
            }
        }

        Grid _buttonsLayout;
        protected Grid ButtonsLayout
        {
            get
            {
                if (_buttonsLayout == null)
                {
                    // The four Thickness entries are passed to SharelinkApp.Size.GetSize, and the
                    // value it returns becomes the padding. The same four-entry pattern sets the
                    // other sizes in this file.
                    _buttonsLayout = new Grid
                    {
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness>
                        {
                            new Thickness(25, 0, 25, 0),
                            new Thickness(25, 0, 25, 0),
                            new Thickness(10, 0, 10, 0),
                            new Thickness(10, 0, 10, 0)
                        }),
                        BackgroundColor = SharelinkApp.GetColor("Accent"),
                        IsClippedToBounds = true,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        RowDefinitions =
                        {
                            new RowDefinition()
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition(),
                            new ColumnDefinition()
                        }
                    };

                    // Auto height lets the single row size to its tallest child, which is either
                    // the label or the button.
                    _buttonsLayout.RowDefinitions[0].Height = GridLength.Auto;
                    // The 3:2 star split gives the count label about 60 percent of the width and
                    // the button about 40 percent. For example, 500 units of free width become
                    // roughly 300 and 200.
                    _buttonsLayout.ColumnDefinitions[0].Width = new GridLength(3, GridUnitType.Star);
                    _buttonsLayout.ColumnDefinitions[1].Width = new GridLength(2, GridUnitType.Star);

                    // 0
                    _buttonsLayout.Children.Add(ConnectedLabel, 0, 0);
                    // 1
                    _buttonsLayout.Children.Add(DisconnectAllButton, 1, 0);

                }
                return _buttonsLayout;
            }
        }

        /// <summary>
        /// Cache for the header label; it is created once and reused on every later read.
        /// </summary>
        SharelinkLabel _connectedLabel;
        protected SharelinkLabel ConnectedLabel
        {
            get
            {
                if (_connectedLabel == null)
                {
                    _connectedLabel = new SharelinkLabel
                    {
                        FontSize = Device.Idiom == TargetIdiom.Phone ? 16 : 20,
                        TextColor = Color.White,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = SharelinkApp.Size.GetSize(new List<Thickness>
                        {
                            new Thickness(20, 0, 0, 0),
                            new Thickness(20, 0, 0, 0),
                            new Thickness(10, 0, 0, 0),
                            new Thickness(10, 0, 0, 0),
                        })
                    };
                    // The stringFormat wraps the bound count, so a ConnectedParticipantsCount of 3
                    // shows as "Connected (3)". nameof makes a renamed property a compile error
                    // rather than a silently broken binding.
                    _connectedLabel.SetBinding(Label.TextProperty, nameof(Vm.ConnectedParticipantsCount), BindingMode.Default, null, stringFormat: "Connected ({0})");
                }

                return _connectedLabel;
            }
        }

        /// <summary>
        /// Cache for the header button; it is created once and reused.
        /// </summary>
        HyperlinkButton _disconnectAllButton;
        protected HyperlinkButton DisconnectAllButton
        {
            get
            {
                if (_disconnectAllButton == null)
                {
                    _disconnectAllButton = new HyperlinkButton
                    {
                        Text = "DISCONNECT ALL",
                        TextColor = Color.White,
                        WidthRequest = SharelinkApp.Size.GetSize(new List<double> { 80, 80, 55, 55 }),
                        HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 60, 60, 40, 40 }),
                        BackgroundColor = SharelinkApp.GetColor("Accent"),
                        FontSize = Device.Idiom == TargetIdiom.Phone ? 10 : 14,
                        BorderWidth = 1,
                        BorderColor = Color.White,
                        FontAttributes = FontAttributes.None,
                        VerticalOptions = LayoutOptions.Center
                    };
                    // Both the command and the visibility of the button come from the binding
                    // context, so this button needs no click handler.
                    _disconnectAllButton.SetBinding(Button.CommandProperty, nameof(Vm.DisconnectAllCommand));
                    _disconnectAllButton.SetBinding(Button.IsVisibleProperty, nameof(Vm.IsDisconnectAllVisible));
                    // Only tablets bind an image to the button, so phones always show the button
                    // as text only.
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        _disconnectAllButton.SetBinding(Button.ImageProperty, nameof(Vm.DisconnectAllButtonImage));
                    }
                }

                return _disconnectAllButton;
            }
        }

        /// <summary>
        /// Cache for the overlay label that covers the list area.
        /// </summary>
        SharelinkLabel _nothingLabel;
        protected SharelinkLabel NothingLabel
        {
            get
            {
                if (_nothingLabel == null)
                {
                    _nothingLabel = new SharelinkLabel
                    {
                        Text = string.Empty,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        VerticalTextAlignment = TextAlignment.Center,
                        BackgroundColor = Color.White,
                        FontSize = 20,
                    };
                    // This label's visibility follows IsListEmpty, while the list container
                    // follows the separate IsVisibleList. The binding context must keep the two
                    // consistent, or both areas or neither may show.
                    _nothingLabel.SetBinding(Label.IsVisibleProperty, nameof(Vm.IsListEmpty));
                }

                return _nothingLabel;
            }
        }

        /// <summary>
        /// Cache for the container that wraps the list view.
        /// </summary>
        StackLayout _connectedParticipantsLayout;
        protected StackLayout ConnectedParticipantsLayout
        {
            get
            {
                if (_connectedParticipantsLayout == null)
                {
                    _connectedParticipantsLayout = new StackLayout
                    {
                        Spacing = 0,
                        Padding = 0,
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Children =
                        {
                            ConnectedParticipantsListView
                        }
                    };

                    // This binding hides the whole container, not just the ListView, so the white
                    // list background disappears along with the rows.
                    _connectedParticipantsLayout.SetBinding(IsVisibleProperty, nameof(Vm.IsVisibleList));
                }

                return _connectedParticipantsLayout;
            }
        }

        /// <summary>
        /// Cache for the list view; it is built only once.
        /// </summary>
        ListView _connectedParticipantsListView;
        protected ListView ConnectedParticipantsListView
        {
            get
            {
                if (_connectedParticipantsListView == null)
                {
                    // RecycleElement reuses cell instances as rows scroll, giving each reused cell
                    // the binding context of a new item. The cells must therefore take all per-row
                    // data from bindings rather than from their constructors.
                    _connectedParticipantsListView = new ListView(ListViewCachingStrategy.RecycleElement)
                    {
                        BackgroundColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        SeparatorVisibility = SeparatorVisibility.None,
                        SeparatorColor = Color.Transparent,
                        HasUnevenRows = true,
                        ItemsSource = Vm.ConnectedParticipants,
                        ItemTemplate = new DataTemplate(typeof(ConnectedParticipantViewCell))
                    };
                }

                return _connectedParticipantsListView;
            }
        }

        /// <summary>
        /// Row template created by the DataTemplate. Under recycling, one instance can show several
        /// participants over its lifetime.
        /// </summary>
        internal class ConnectedParticipantViewCell : ViewCell
        {
            public ConnectedParticipantViewCell()
            {
                // Each cell starts at the app-wide default height; since HasUnevenRows is true,
                // the card's content can still affect the row's size.
                Height = SharelinkApp.ViewCells.DefaultHeight;
                var viewLayout = new StackLayout
                {
                    BackgroundColor = Color.Transparent,
                    Spacing = 5,
                    Padding = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        Card
                    }
                };

                // Wrapping the card in a StackLayout centres it vertically within the row.
                View = viewLayout;
            }

            /// <summary>
            /// Each cell builds one card and keeps it, so the card's bindings re-evaluate when the
            /// cell is recycled to a new item.
            /// </summary>
            ConnectedParticipantCardContentView _card;
            ConnectedParticipantCardContentView Card
            {
                get
                {
                    if (_card == null)
                    {
                        _card = new ConnectedParticipantCardContentView();
                    }

                    return _card;
                }
            }
        }

        /// <summary>
        /// Visual content of one row: the participant's name on the left, a disconnect button on
        /// the right, and opacity driven by the relationship.
        /// </summary>
        internal class ConnectedParticipantCardContentView : ContentView
        {
            StackLayout _participantInfo;
            SharelinkLabel _participantName;
            HyperlinkButton _disconnectButton;
            Grid _cardGrid;

            /// <summary>
            /// Assigning Content here builds the grid and all its children as soon as the card is
            /// constructed.
            /// </summary>
            public ConnectedParticipantCardContentView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand;
                VerticalOptions = LayoutOptions.StartAndExpand;

                Content = CardGrid;
            }

            public Grid CardGrid
            {
                get
                {
                    if (_cardGrid == null)
                    {
                        // No RowDefinitions are declared; Children.Add with row 0 puts both
                        // children in the single implicit row. HeightRequest fixes the card at 78
                        // units.
                        _cardGrid = new Grid
                        {
                            HeightRequest = 78,
                            BackgroundColor = Color.White,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            ColumnSpacing = SharelinkApp.Size.GetSize(10, 20),
                            RowSpacing = 0,
                            Padding = SharelinkApp.Size.GetSize(new List<Thickness>
                            {
                                new Thickness(20, 0, 20, 0),
                                new Thickness(20, 0, 20, 0),
                                new Thickness(10, 0, 10, 0),
                                new Thickness(10, 0, 10, 0)
                            }),
                            ColumnDefinitions =
                            {
                                new ColumnDefinition
                                {
                                    // The same 3:2 split as the header keeps each row's disconnect
                                    // button lined up under DISCONNECT ALL.
                                    Width = new GridLength(3, GridUnitType.Star)
                                },
                                new ColumnDefinition
                                {
                                    Width = new GridLength(2, GridUnitType.Star)
                                }
                            }
                        };

                        _cardGrid.Children.Add(ParticipantInfoLayout, 0, 0);
                        _cardGrid.Children.Add(DisconnectButton, 1, 0);

                        // The row item's Relationship value passes through
                        // DiscoveryFilterContainer.NotReachableConverter to set the opacity of the
                        // whole card, buttons included.
                        _cardGrid.SetBinding(OpacityProperty, nameof(IParticipant.Relationship), BindingMode.OneWay, DiscoveryFilterContainer.NotReachableConverter);
                    }

                    return _cardGrid;
                }
            }

            /// <summary>
            /// Column 0 of the card. It is a StackLayout, so more participant details could be
            /// stacked under the name.
            /// </summary>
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
                            Children =
                            {
                                ParticipantName
                            }
                        };
                    }

                    return _participantInfo;
                }
            }

            SharelinkLabel ParticipantName
            {
                get
                {
                    if (_participantName == null)
                    {
                        // The label comes from SharelinkApp.Labels.GetLabel; only vertical
                        // placement and truncation are changed here.
                        _participantName = SharelinkApp.Labels.GetLabel("ParticipantName", Color.Black, FontAttributes.None, null);
                        _participantName.VerticalOptions = LayoutOptions.CenterAndExpand;
                        // Middle truncation keeps the start and end of a long name and replaces
                        // its middle with an ellipsis, so the name stays in its 3-star column.
                        _participantName.LineBreakMode = LineBreakMode.MiddleTruncation;
                    }

                    return _participantName;
                }
            }

            protected HyperlinkButton DisconnectButton
            {
                get
                {
                    if (_disconnectButton == null)
                    {
                        // Colours are inverted from the header button: accent text and border on
                        // white, to match the white card background.
                        _disconnectButton = new HyperlinkButton
                        {
                            Text = "DISCONNECT",
                            TextColor = SharelinkApp.GetColor("Accent"),
                            WidthRequest = SharelinkApp.Size.GetSize(new List<double> { 120, 120, 95, 95 }),
                            HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 45, 45, 45, 45 }),
                            BackgroundColor = Color.White,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = Device.Idiom == TargetIdiom.Phone ? 10 : 14,
                            BorderWidth = 1,
                            BorderColor = SharelinkApp.GetColor("Accent"),
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center
                        };
                        // Bound by a string literal rather than nameof, against the row item. A
                        // misspelled path is not caught at compile time and leaves the button with
                        // no command.
                        _disconnectButton.SetBinding(Button.CommandProperty, "DisconnectCommand");
                    }

                    return _disconnectButton;
                }
            }
        }
        #endregion
    }
}
