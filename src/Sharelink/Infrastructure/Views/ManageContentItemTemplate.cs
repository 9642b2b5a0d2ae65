/*
 * Builds the row cell for one content entry: a white card holding a small 3x3 pattern of corner
 * rectangles, a position caption and a STOP button, all bound to the row's view model. Each visual
 * piece is created lazily on first property access. The constructor triggers this through
 * ManageContentGrid, so the whole tree exists once construction ends. Corner colours, margin
 * visibility and the bottom corner's span come from boolean view-model flags through the
 * converters below. A subclass changes only the padding for the last card of a group, and the
 * template selector chooses between the two.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Essentials;

using Lanterex.Platform;

using Sharelink.Data.Abstractions.Collections;
using Sharelink.Data.Abstractions.ViewModels;
using static Sharelink.Data.Abstractions.Models;
using Sharelink.Infrastructure.Views.Controls;

namespace Sharelink.Infrastructure.Views
{
    public class ManageContentItemTemplate : ViewCell
    {
        Grid _manageContentGrid;
        Grid _patternGrid;

        SharelinkLabel _positionStringLabel;
        HyperlinkButton _stopButton;

        Grid _topLeft;
        /// <summary>
        /// Read by the constructor through virtual dispatch, so a subclass override such as the end
        /// template's 8 is already in effect when the card padding is built.
        /// </summary>
        protected virtual double BottomPadding => 0;
        Grid _topMargin;
        Grid _topRight;

        Grid _leftMargin;
        Grid _rightMargin;

        Grid _bottomLeft;
        protected virtual double TopPadding => 0;
        Grid _bottomMargin;
        Grid _bottomRight;

        /// <summary>
        /// One converter instance serves all four corner-colour bindings of this cell.
        /// </summary>
        private IsPositionActiveToColorConverter colorConverter
            = new IsPositionActiveToColorConverter();

        public ManageContentItemTemplate()
        {
            // Padding example: the base cell gets Thickness(8, 0, 8, 0). The end subclass, whose
            // BottomPadding is 8, gets Thickness(8, 0, 8, 8) here, before its own constructor body
            // runs.
            View = new ManageContentCardGrid(ManageContentGrid)
            {
                Padding = new Thickness(8, TopPadding, 8, BottomPadding)
            };
        }

        public Grid ManageContentGrid
        {
            get
            {
                if (_manageContentGrid is null)
                {
                    _manageContentGrid = new Grid()
                    {
                        BackgroundColor = Color.White,
                        IsClippedToBounds = true,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,

                        RowDefinitions =
                        {
                            new RowDefinition() // This is the row that contains the Pattern Grid.
                        },

                        ColumnDefinitions =
                        {
                            new ColumnDefinition(), // This is where the PatternGrid goes.

                            new ColumnDefinition(), // This is where the position string goes.

                            new ColumnDefinition(), // This is where the Stop button goes.
                        }
                    };

                    // Assigning a double converts implicitly to an absolute GridLength, so a
                    // DefaultHeight of 60, for example, gives a 45-unit row.
                    _manageContentGrid.RowDefinitions[0].Height =
                        SharelinkApp.ViewCells.DefaultHeight * .75;

                    // Column widths are star weights. If GetSize yields 1.0, the total is 6, and
                    // the pattern, caption and button take 1/6, 1/2 and 1/3 of the width. If it
                    // yields 1.25, the total is 6.25 and the shares become 0.2, 0.48 and 0.32.
                    _manageContentGrid.ColumnDefinitions[0].Width =
                        new GridLength(SharelinkApp.Size.GetSize(new List<double>() { 1.0, 1.0, 1.25, 1.25 }), GridUnitType.Star);
                    _manageContentGrid.ColumnDefinitions[1].Width =
                        new GridLength(3, GridUnitType.Star);
                    _manageContentGrid.ColumnDefinitions[2].Width =
                        new GridLength(2, GridUnitType.Star);

                    // Reading PatternGrid, PositionStringLabel and StopButton here forces their
                    // lazy creation, so every child exists once this getter first returns.
                    _manageContentGrid.Children.Add(
                        PatternGrid,
                        0,
                        0);

                    _manageContentGrid.Children.Add(
                        PositionStringLabel,
                        1,
                        0);

                    _manageContentGrid.Children.Add(
                        StopButton,
                        2,
                        0);
                }

                return _manageContentGrid;
            }
        }

        public Grid PatternGrid
        {
            get
            {
                if (_patternGrid is null)
                {
                    // BuildGrid assigns _patternGrid itself instead of returning it.
                    BuildGrid();
                }

                return _patternGrid;
            }
        }

        /// <summary>
        /// Lays out a 3x3 grid. The star-sized outer rows and columns hold the four coloured
        /// corners, and the Auto-sized middle row and column hold only the small transparent margin
        /// cells, which leaves the centre cell empty. A visible margin cell makes its Auto track 4
        /// units wide and opens a gap between the corners. When every margin in a track is hidden,
        /// the track collapses and the neighbouring corners touch.
        /// </summary>
        private void BuildGrid()
        {
            _patternGrid = new Grid()
            {
                IsClippedToBounds = true,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                WidthRequest = SharelinkApp.Size.GetSize(new List<double>() { 80.0, 80, 70, 70 }),
                Margin = SharelinkApp.Size.GetSize(new List<Thickness>()
                {
                    new Thickness(20, 5, 0, 5),
                    new Thickness(20, 5, 0, 5),
                    new Thickness(10, 5, 0, 5),
                    new Thickness(10, 5, 0, 5),
                }),

                RowDefinitions =
                {
                    new RowDefinition(),
                    new RowDefinition(),
                    new RowDefinition()
                },

                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition(),
                    new ColumnDefinition()
                }
            };

            _patternGrid.RowDefinitions[0].Height = GridLength.Star;
            _patternGrid.RowDefinitions[1].Height = GridLength.Auto;
            _patternGrid.RowDefinitions[2].Height = GridLength.Star;

            _patternGrid.ColumnDefinitions[0].Width = GridLength.Star;
            _patternGrid.ColumnDefinitions[1].Width = GridLength.Auto;
            _patternGrid.ColumnDefinitions[2].Width = GridLength.Star;

            // Each getter read here also creates its cell and that cell's bindings. Row and column
            // are attached before the cells are added as children.
            Grid.SetRow(TopLeft, 0);
            Grid.SetColumn(TopLeft, 0);

            Grid.SetRow(TopMargin, 0);
            Grid.SetColumn(TopMargin, 1);

            Grid.SetRow(TopRight, 0);
            Grid.SetColumn(TopRight, 2);

            Grid.SetRow(LeftMargin, 1);
            Grid.SetColumn(LeftMargin, 0);

            Grid.SetRow(RightMargin, 1);
            Grid.SetColumn(RightMargin, 2);

            Grid.SetRow(BottomLeft, 2);
            Grid.SetColumn(BottomLeft, 0);

            Grid.SetRow(BottomMargin, 2);
            Grid.SetColumn(BottomMargin, 1);

            Grid.SetRow(BottomRight, 2);
            Grid.SetColumn(BottomRight, 2);

            _patternGrid.Children.Add(TopLeft);
            _patternGrid.Children.Add(TopMargin);
            _patternGrid.Children.Add(TopRight);

            _patternGrid.Children.Add(LeftMargin);
            _patternGrid.Children.Add(RightMargin);

            // BottomLeft is added after BottomMargin, so when its span widens to 2 it is drawn
            // above the middle cell that BottomMargin occupies. Both bind to HasBottomMargin, so
            // the margin is hidden in exactly that case.
            _patternGrid.Children.Add(BottomMargin);
            _patternGrid.Children.Add(BottomLeft);
            _patternGrid.Children.Add(BottomRight);
        }

        Grid TopLeft
        {
            get
            {
                if (_topLeft is null)
                {
                    _topLeft = GetRectangle("TopLeftActive");
                }

                return _topLeft;
            }
        }

        Grid TopMargin
        {
            get
            {
                if (_topMargin is null)
                {
                    _topMargin = GetMarginRectangle("HasTopMargin");
                }

                return _topMargin;
            }
        }

        Grid TopRight
        {
            get
            {
                if (_topRight is null)
                {
                    _topRight = GetRectangle("TopRightActive");
                }

                return _topRight;
            }
        }

        Grid LeftMargin
        {
            get
            {
                if (_leftMargin is null)
                {
                    _leftMargin = GetMarginRectangle("HasLeftMargin");
                }

                return _leftMargin;
            }
        }

        Grid RightMargin
        {
            get
            {
                if (_rightMargin is null)
                {
                    _rightMargin = GetMarginRectangle("HasRightMargin");
                }

                return _rightMargin;
            }
        }

        Grid BottomLeft
        {
            get
            {
                if (_bottomLeft is null)
                {
                    _bottomLeft = GetRectangle("BottomLeftActive");
                    // When HasBottomMargin is false or not a bool, the span converter returns 2.
                    // The bottom-left corner then stretches across the middle column and the
                    // bottom edge reads as one bar. When the flag is true, the corner stays in its
                    // own cell.
                    _bottomLeft.SetBinding(
                        Grid.ColumnSpanProperty,
                        "HasBottomMargin", BindingMode.OneWay,
                        new BoolToSpansConvertor());
                }

                return _bottomLeft;
            }
        }

        Grid BottomMargin
        {
            get
            {
                if (_bottomMargin is null)
                {
                    _bottomMargin = GetMarginRectangle("HasBottomMargin");
                }

                return _bottomMargin;
            }
        }

        Grid BottomRight
        {
            get
            {
                if (_bottomRight is null)
                {
                    _bottomRight = GetRectangle("BottomRightActive");
                }

                return _bottomRight;
            }
        }

        /// <summary>
        /// Produces an empty grid that serves only as a colour block. Its background follows the
        /// named boolean view-model property through colorConverter: the active colour when true,
        /// the inactive grey otherwise.
        /// </summary>
        private Grid GetRectangle(string binding)
        {
            Grid returnGrid = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = 0,
                Padding = 0,
                RowSpacing = 0,
                ColumnSpacing = 0,
            };


            returnGrid.SetBinding(
                Grid.BackgroundColorProperty, binding, BindingMode.OneWay, colorConverter);

            return returnGrid;
        }

        /// <summary>
        /// Produces a transparent 4x4 spacer whose only effect is on layout. While the named flag
        /// is true, the spacer is visible and gives its Auto row or column a size of 4. The flag is
        /// bound straight to IsVisible with no converter.
        /// </summary>
        private Grid GetMarginRectangle(string binding)
        {
            Grid returnGrid = new Grid()
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 4,
                WidthRequest = 4,
                Margin = 0,
                Padding = 0,
                RowSpacing = 0,
                ColumnSpacing = 0,
            };

            returnGrid.SetBinding(Grid.IsVisibleProperty, binding, BindingMode.OneWay);

            return returnGrid;
        }

        /// <summary>
        /// ManageContentGrid reads this overridable property, so an override changes which label
        /// lands in the middle column. The base getter builds it once: italic, black, start-aligned
        /// and vertically centred.
        /// </summary>
        protected virtual SharelinkLabel PositionStringLabel
        {
            get
            {
                if (_positionStringLabel is null)
                {
                    _positionStringLabel = SharelinkApp.Labels.GetLabel(
                        "PositionString", Color.Black, FontAttributes.Italic,
                        SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Micro, NamedSize.Small));

                    // GetSize chooses between 20 and 5 units on every side.
                    _positionStringLabel.Margin =
                        SharelinkApp.Size.GetSize(
                            new List<Thickness>()
                            {
                            new Thickness(20, 20, 20, 20),
                            new Thickness(20, 20, 20, 20),
                            new Thickness(5, 5, 5, 5),
                            new Thickness(5, 5, 5, 5)
                            });

                    _positionStringLabel.HorizontalOptions = LayoutOptions.Start;
                    _positionStringLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                }

                return _positionStringLabel;
            }
        }

        protected virtual HyperlinkButton StopButton
        {
            get
            {
                if (_stopButton is null)
                {
                    _stopButton = new HyperlinkButton()
                    {
                        Text = "STOP",
                        TextColor = SharelinkApp.GetColor("Accent"),
                        BackgroundColor = Color.White,
                        FontAttributes = FontAttributes.Bold,
                        FontSize = (Device.Idiom == TargetIdiom.Phone) ? 10 : 14,
                        BorderWidth = 1,
                        Margin = SharelinkApp.Size.GetSize(new List<Thickness>()
                        {
                            new Thickness(0, 0, 20, 0),
                            new Thickness(0, 0, 20, 0),
                            new Thickness(0, 0, 10, 0),
                            new Thickness(0, 0, 10, 0)
                        }),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };

                    // Command, enablement and border colour all come from the row's view model, so
                    // the button keeps no state of its own. BindingMode.Default uses each
                    // property's own default mode.
                    _stopButton.SetBinding(Button.CommandProperty, "StopCommand", BindingMode.Default);
                    _stopButton.SetBinding(Button.IsEnabledProperty, "IsStopEnabled", BindingMode.Default);
                    _stopButton.SetBinding(Button.BorderColorProperty, "StopButtonBorderColor", BindingMode.Default);
                }

                return _stopButton;
            }
        }
    }

    /// <summary>
    /// Template for the last card of a group. Its BottomPadding of 8 adds space below the card
    /// through the base constructor, and the container grid's padding is then reset to 5, 0, 5, 4.
    /// </summary>
    public class ManageContentEndItemTemplate : ManageContentItemTemplate
    {
        protected override double BottomPadding => 8;

        public ManageContentEndItemTemplate()
        {
            // Hack to get the padding right.
            (this.View as ManageContentCardGrid).ContainerGrid.Padding =
                new Thickness(5, 0, 5, 4);
        }
    }

    /// <summary>
    /// Maps a corner flag to a colour. True gives the active colour, while false, null or any value
    /// that is not a bool gives the inactive one.
    /// </summary>
    public class IsPositionActiveToColorConverter : IValueConverter
    {
        Color active = Color.FromHex("#FFFF8F00"); // Current Position.
        Color inactive = Color.FromHex("#FFD8DADC"); // Light Grey.

        private object GetColor(object value)
        {
            if (!(value is bool)) { return inactive; }

            if ((bool)value) { return active; }

            return inactive;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return GetColor(value);
        }

        /// <summary>
        /// Not reached by the bindings in this file, which are all OneWay.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }


    /// <summary>
    /// Maps HasBottomMargin to a column span for the bottom-left corner. True gives 1, while false,
    /// null or any value that is not a bool gives 2.
    /// </summary>
    public class BoolToSpansConvertor : IValueConverter
    {

        readonly int regular = 1;
        readonly int extended = 2;

        private object GetSpans (object value)
        {
            if (!(value is bool)) { return extended; }
            if ((bool)value) { return regular; }
            return extended;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return GetSpans(value);
        }

        /// <summary>
        /// Not reached by the OneWay span binding in this file.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
