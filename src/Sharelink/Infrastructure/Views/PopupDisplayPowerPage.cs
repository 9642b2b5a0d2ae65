/*
 * Builds the lower part of a page that turns a display on or off: an instruction text above two
 * buttons, ON and OFF, whose commands are bound by name to the view-model. The rest of the page,
 * including where BottomView is placed and what the binding context is, is left to
 * ContentPageBase. Each control is created on first access of its property and cached in a field.
 * Reading BottomView therefore pulls in InstructionsLabel and ButtonsLayout, which in turn creates
 * ButtonOn and ButtonOff.
 */
using System.Collections.Generic;

using Xamarin.Forms;

using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Views.Controls;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Represents a popup for turning the display on or off.
    /// </summary>
    public class PopupDisplayPowerPage : ContentPageBase<IDisplayPowerViewModel>
    {
        #region Constructors
        public PopupDisplayPowerPage(IDisplayPowerViewModel viewModel, bool isFromDiscoveryPage = false) : base(viewModel, isFromDiscoveryPage)
        {
        }
        #endregion
        #region Properties

        /// <summary>
        /// Built once and cached. The white ContentView wraps an AbsoluteLayout that places the two
        /// parts as proportions of its own size.
        /// </summary>
        protected override View BottomView
        {
            get
            {
                if (_bottomView == null)
                {
                    _bottomView = new ContentView
                    {
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness>
                        {
                            new Thickness(50,35,50,0),
                            new Thickness(50,35,50,0),
                            new Thickness(30,25,20,0),
                            new Thickness(30,25,20,0)
                        }),
                        BackgroundColor = Color.White
                    };

                    // AbsoluteLayoutFlags.All makes every rectangle value proportional, so both
                    // children span the full width and 15% of the height. A proportional Y places
                    // the top at (height − child height) × Y. For example, in a 400-unit-tall
                    // layout the buttons band is 60 tall and starts at (400 − 60) × 0.15 = 51.
                    var layout = new AbsoluteLayout
                    {
                        Children =
                        {
                            {
                                InstructionsLabel,
                                new Rectangle(0, 0.0, 1, 0.15),
                                AbsoluteLayoutFlags.All
                            },
                            {
                                ButtonsLayout,
                                new Rectangle(0, 0.15, 1, 0.15),
                                AbsoluteLayoutFlags.All
                            }
                        }
                    };

                    _bottomView.Content = layout;
                }
                return _bottomView;
            }
        }

        protected Label InstructionsLabel
        {
            get
            {
                // Created on first read and cached in _instructionsLabel. The font size is derived
                // by SharelinkApp.Size from the four listed values.
                return _instructionsLabel ??
                       (_instructionsLabel = new Label
                       {
                           Text = "Turn On / Turn Off the display associated with the ShareLink Pro device.",
                           HorizontalOptions = LayoutOptions.Start,
                           HorizontalTextAlignment = TextAlignment.Start,
                           VerticalOptions = LayoutOptions.StartAndExpand,
                           VerticalTextAlignment = TextAlignment.Center,
                           LineBreakMode = LineBreakMode.WordWrap,
                           FontSize = SharelinkApp.Size.GetSize(new List<double>{
                                            20,20,14,14
                           })
                       });
            }
        }

        protected Grid ButtonsLayout
        {
            get
            {
                if (_buttonsLayout == null)
                {
                    // The three equal columns declared here are given star widths just below. The
                    // single Auto row lets the buttons' HeightRequest set the row height.
                    _buttonsLayout = new Grid
                    {
                        HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 80, 80, 50, 50 }),
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness>{
                                            new Thickness(0,40,0,0),
                                            new Thickness(0,40,0,0),
                                            new Thickness(0,10,0,0),
                                            new Thickness(0,10,0,0),
                        }),
                        BackgroundColor = Color.Transparent,
                        IsClippedToBounds = true,
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        RowDefinitions =
                            {
                                new RowDefinition { Height = GridLength.Auto },
                            },
                        ColumnDefinitions =
                            {
                                new ColumnDefinition(),
                                new ColumnDefinition(),
                                new ColumnDefinition()
                            }
                    };


                    _buttonsLayout.RowDefinitions[0].Height = GridLength.Auto;
                    // Star widths of 24:1:24 split the width into 49 parts. In a 490-wide grid,
                    // each button column gets 240 and the middle column gets 10.
                    _buttonsLayout.ColumnDefinitions[0].Width = new GridLength(24, GridUnitType.Star);
                    _buttonsLayout.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                    _buttonsLayout.ColumnDefinitions[2].Width = new GridLength(24, GridUnitType.Star);

                    // Reading ButtonOn here creates and caches the button the first time the
                    // layout is built.
                    _buttonsLayout.Children.Add(ButtonOn, 0, 0);
                    // An empty Grid fills the narrow middle column, leaving a gap between the two
                    // buttons.
                    _buttonsLayout.Children.Add(new Grid(), 1, 0);
                    _buttonsLayout.Children.Add(ButtonOff, 2, 0);
                }
                return _buttonsLayout;
            }
        }

        protected Button ButtonOn
        {
            get
            {
                if (_buttonOn == null)
                {
                    _buttonOn = new Button
                    {
                        Text = "ON",
                        WidthRequest = SharelinkApp.Size.GetSize(new List<double> { 140, 140, 100, 100 }),
                        HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 70, 70, 45, 45 }),
                        BackgroundColor = SharelinkApp.GetColor("Accent"),
                        TextColor = Color.White
                    };
                    // The path resolves against the binding context this button inherits from the
                    // page, so the view-model must expose DisplayPowerONCommand. A name that does
                    // not match leaves the button with no command and raises no exception.
                    _buttonOn.SetBinding(Button.CommandProperty, "DisplayPowerONCommand");
                }
                return _buttonOn;
            }
        }

        protected Button ButtonOff
        {
            get
            {
                if (_buttonOff == null)
                {
                    _buttonOff = new Button
                    {
                        Text = "OFF",
                        WidthRequest = SharelinkApp.Size.GetSize(new List<double> { 140, 140, 100, 100 }),
                        HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 70, 70, 45, 45 }),
                        BackgroundColor = SharelinkApp.GetColor("Accent"),
                        TextColor = Color.White
                    };
                    // Same pattern as ButtonOn; only the text and the bound DisplayPowerOFFCommand
                    // differ.
                    _buttonOff.SetBinding(Button.CommandProperty, "DisplayPowerOFFCommand");
                }
                return _buttonOff;
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Backing fields for the lazy getters. Each stays null until its property is first read,
        /// and none of them is ever reset.
        /// </summary>
        private Label _instructionsLabel;
        private Grid _buttonsLayout;
        private ContentView _bottomView;
        private Button _buttonOn;
        private Button _buttonOff;

        #endregion
    }
}
