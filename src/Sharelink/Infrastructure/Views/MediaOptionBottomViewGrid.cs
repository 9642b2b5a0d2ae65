/*
 * Builds a bottom tab bar as a grid with one equal-width column per tab item and two rows: a thin
 * top row for the selection underline and a lower row for the tab buttons. Each item gets a badge
 * button with its title and image, a faint vertical separator (except after the last tab) and a
 * hidden underline. Share and Manage tabs also get a badge bound to a count. The public tabs and
 * underlines lists line up index for index with the items, so other code can switch the selected
 * look by position. All buttons share one label size, which the static sizing helper derives from
 * the screen width; GetButtonRowHeightRequest exposes the same height to callers.
 */
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Rg.Plugins.Popup.Pages;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Services;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Plugin;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    public class MediaOptionBottomViewGrid : Grid
    {


        /// <summary>
        /// Parallel lists: tabs[i] and underlines[i] both belong to items[i], and tabs[i].Index
        /// also holds i.
        /// </summary>
        public List<BadgeImageButtonRelativeLayout> tabs;
        public List<BoxView> underlines;
        /// <summary>
        /// Set only when a Manage tab exists; stays null otherwise.
        /// </summary>
        ColumnDefinition _manageTabColumnDefinition;

        private MediaOptionPageViewModel Vm;

        public MediaOptionBottomViewGrid(ObservableCollection<IMediaOptionTab> items, MediaOptionPageViewModel viewModel)
        {
            BackgroundColor = SharelinkApp.GetColor("MediaTabsBackgroundColor");
            tabs = new List<BadgeImageButtonRelativeLayout>(items.Count);
            underlines = new List<BoxView>(items.Count);

            HorizontalOptions = LayoutOptions.FillAndExpand;


            ColumnSpacing = 0;       // because we want the underline to span the tab button(before and after spacing)
            RowSpacing = 0;          // we want the divider to be to the close the text and tab button
            // Assigned before Initialize because the Share badge binding and the Manage width
            // binding both read Vm.
            Vm = viewModel;
            Initialize(items);
        }
        private void Initialize(ObservableCollection<IMediaOptionTab> items)
        {
            // One star column per item, so every tab gets an equal share of the width unless its
            // own width binding changes it; four tabs start at a quarter each.
            var cd = new ColumnDefinitionCollection();
            foreach (var vm in items)
                cd.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions = cd;
            // The column of the Manage tab, wherever it sits, has its width follow the credentials'
            // Role through the converter, so a role can collapse it.
            var manageIndex = items.ToList().FindIndex(t => t.MediaTabOptionId == MediaTabOptionType.Manage);
            // FindIndex returns -1 when no tab has the Manage id, so no width binding is made.
            if (manageIndex >= 0)
            {
                _manageTabColumnDefinition = this.ColumnDefinitions[manageIndex];
                _manageTabColumnDefinition.SetBinding(ColumnDefinition.WidthProperty, new Binding("Role", converter: new Converters.RoleToColumnWidthConverter(), source: Vm.MayLakeDevice.Credentials));
            }


            // Row 0 is a fixed 2.5-unit strip that holds only the underlines; row 1 takes the
            // remaining height for the buttons and separators.
            var rd = new RowDefinitionCollection();
            rd.Add(new RowDefinition { Height = new GridLength(2.5d, GridUnitType.Absolute) });
            rd.Add(new RowDefinition { Height = GridLength.Star });
            RowDefinitions = rd;

            // Computed once and reused for every button, so all tabs share the label size measured
            // for the Manage text.
            var btnParams = GetButtonLayoutKeyParams();

            // launch the tabs according to the modules the server sent us
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];

                var btn = CreateTabBarButton(btnParams);
                // the title
                btn.ImageButton.ButtonLabel.Text = item.Title;

                // the image

                btn.ImageButton.ButtonImage.Source = (ImageSource)item.ImageSource;

                // bind the glogal share count to the first tab only
                if (item.MediaTabOptionId == MediaTabOptionType.Share)
                {
                    // The binding is made for any tab whose id is Share, wherever it sits, and
                    // shows the page view model's GlobalShareCount.
                    btn.SetBinding(BadgeImageButtonRelativeLayout.BadgeTextProperty, new Binding { Path = "GlobalShareCount", Mode = BindingMode.OneWay, Source = Vm });
                    btn.BadgeLabel.BackgroundColor = SharelinkApp.GetColor("NormalButtonStartColor");
                }

                if(item.MediaTabOptionId == MediaTabOptionType.Manage)
                {
                    // The badge follows this tab's own WaitingListLength and uses a red
                    // background.
                    var tab = item as ManageTabViewModel;
                    btn.SetBinding(BadgeImageButtonRelativeLayout.BadgeTextProperty, new Binding { Path = "WaitingListLength", Mode = BindingMode.OneWay, Source = tab });
                    btn.BadgeLabel.BackgroundColor = SharelinkApp.GetColor("Red");
                }

                // Index holds the column number, matching the position in tabs and underlines.
                btn.Index = i;
                tabs.Add(btn);
                // Grid.Children.Add(view, column, row) places the button in column i of the lower
                // row.
                this.Children.Add(btn, i, 1);
                // Separators go only between tabs, so none appears after the last one. Each
                // separator shares its tab's cell and is aligned End, so it is drawn at that
                // cell's right edge.
                if ((i + 1) != items.Count)
                {
                    var separator = new BoxView()
                    {
                        HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 45, 45, 40, 40 }),
                        WidthRequest = 0.5,
                        BackgroundColor = Color.White,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.End,
                        Opacity = 0.3,
                    };
                    this.Children.Add(separator, i, 1);
                }

                // Every underline starts hidden, and only the first is shown after the loop. The
                // side margins narrow it inside its column.
                var underline = new BoxView()
                {
                    IsVisible = false,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = SharelinkApp.GetColor("TabsSeparator"),
                    Margin = SharelinkApp.Size.GetSize(new List<Thickness> { new Thickness(35, 0d, 35, 0d), new Thickness(25, 0d, 25, 0d), new Thickness(10d, 0d, 10d, 0d), new Thickness(10d, 0d, 10d, 0d) }),
                };
                // the  underline
                underlines.Add(underline);
                this.Children.Add(underline, i, 0);

            }

            // This needs at least one item: with an empty collection FirstOrDefault returns null
            // and these lines throw. The first tab starts selected with full opacity, the
            // TabsSeparator label colour and a visible underline; the other tabs keep the 0.5
            // opacity and white label from CreateTabBarButton.
            this.tabs.FirstOrDefault().Opacity = 1;
            this.tabs.FirstOrDefault().ImageButton.ButtonLabel.TextColor = SharelinkApp.GetColor("TabsSeparator");
            this.underlines.FirstOrDefault().IsVisible = true;

        }
        /// <summary>
        /// Returns a button in the unselected look: half opacity, white label, no border, and a
        /// transparent background.
        /// </summary>
        private BadgeImageButtonRelativeLayout CreateTabBarButton(ButtonLayoutKeyParams btnParams)
        {
            var btn = new BadgeImageButtonRelativeLayout(btnParams.LabelHeight, btnParams.LabelWidth, btnParams.LabelFontSize);

            // Making the inner image button and badge input-transparent lets touches pass through
            // them to the enclosing button layout.
            btn.ImageButton.InputTransparent = true; 
            btn.BadgeLabel.InputTransparent = true;

            btn.Opacity = 0.5;
            btn.HorizontalOptions = LayoutOptions.FillAndExpand;
            btn.VerticalOptions = LayoutOptions.FillAndExpand;
            btn.Scale = 1d;
            btn.CircleShape = CircleLabelShape.Circle;
            btn.CornerRadius = 0;
            btn.BorderWidth = 0;
            btn.BorderColor = Color.Transparent;
            btn.ImageButton.ButtonLabel.TextColor = Color.White;
            btn.BackgroundColor = Color.Transparent;

            btn.ImageButton.ButtonLabel.FontAttributes = FontAttributes.None;
            btn.ImageButton.VerticalOptions = LayoutOptions.Center;
            btn.ImageButton.HorizontalOptions = LayoutOptions.Center;

            return btn;
        }


        /// <summary>
        /// Measures the uppercased Manage label with no width limit at the platform's default
        /// button font size (Medium on tablets, Small otherwise). Every width band from 340 up
        /// keeps that size unchanged; only narrower screens cap it.
        /// </summary>
        private static ButtonLayoutKeyParams GetButtonLayoutKeyParams()
        {
            var result = new ButtonLayoutKeyParams();
            // get the width of the device, manipulate the UI generation based on it using switch 
            //  if device is a tablet width > 600
            //  if device is a phone width > 320 , width <600
            var widthInPixels = CrossDisplay.Current.SmallerScreenDimensionInDip;

            Tuple<double, double> sz;
            // "Manage".ToUpper() is never empty, so the measured text is always MANAGE, whatever
            // the actual tab titles are.
            var tabBarButtonLabelText = String.IsNullOrEmpty("Manage".ToUpper()) ? "" : "Manage".ToUpper();
            // figure out what the default size would like be in this device
            var defaultFontSize = Device.Idiom == TargetIdiom.Tablet ? Device.GetNamedSize(NamedSize.Medium, typeof(Button)) : Device.GetNamedSize(NamedSize.Small, typeof(Button));

            // The branches from 340 upward all do the same work and differ only in their range.
            if (widthInPixels >= 1000)  // Apple iPad Pro 12.9" (5,960 pixels)  Microsoft Surface Pro 4   Apple iPad 9.7-inch 2048 × 1536 pixels
            {

                result.LabelFontSize = defaultFontSize;

                sz = CrossUtility.Current.TextToolkit.GetTextSize(tabBarButtonLabelText, Double.MaxValue, result.LabelFontSize);

                result.LabelWidth = sz.Item1;
                result.LabelHeight = sz.Item2;
            }
            else if (widthInPixels >= 834 && widthInPixels < 1000)  // Apple iPad 9.7-inch (2,048 pixels)  iPad Pro (10.5-inch)
            {

                result.LabelFontSize = defaultFontSize;

                sz = CrossUtility.Current.TextToolkit.GetTextSize(tabBarButtonLabelText, Double.MaxValue, result.LabelFontSize);

                result.LabelWidth = sz.Item1;
                result.LabelHeight = sz.Item2;
            }

            else if (widthInPixels >= 684 && widthInPixels < 834)   // 1179 pixels for portait mode - Google Pixel 4 xl 19.5:9 (785 pixels portrait width)
            {

                result.LabelFontSize = defaultFontSize;

                sz = CrossUtility.Current.TextToolkit.GetTextSize(tabBarButtonLabelText, Double.MaxValue, result.LabelFontSize);  // 9:16 aspect ratio -> 404,718

                result.LabelWidth = sz.Item1;
                result.LabelHeight = sz.Item2;
            }
            else if (widthInPixels >= 480 && widthInPixels < 684)
            {
                result.LabelFontSize = defaultFontSize;

                sz = CrossUtility.Current.TextToolkit.GetTextSize(tabBarButtonLabelText, Double.MaxValue, result.LabelFontSize);  // 9:16 aspect ratio -> 404,718

                result.LabelWidth = sz.Item1;
                result.LabelHeight = sz.Item2;
            }
            else if (widthInPixels >= 400 && widthInPixels < 480)
            {
                result.LabelFontSize = defaultFontSize;

                sz = CrossUtility.Current.TextToolkit.GetTextSize(tabBarButtonLabelText, Double.MaxValue, result.LabelFontSize);  // 9:16 aspect ratio -> 404,718

                result.LabelWidth = sz.Item1;
                result.LabelHeight = sz.Item2;
            }
            else if (widthInPixels >= 340 && widthInPixels < 400)
            {
                result.LabelFontSize = defaultFontSize;

                sz = CrossUtility.Current.TextToolkit.GetTextSize(tabBarButtonLabelText, Double.MaxValue, result.LabelFontSize);  // 9:16 aspect ratio -> 404,718

                result.LabelWidth = sz.Item1;
                result.LabelHeight = sz.Item2;
            }
            else if (widthInPixels >= 300 && widthInPixels < 340)
            {
                // The font is capped at 10 for widths 300 to 339. For example, a default of 14 on
                // a 320-wide screen is measured at 10.
                if (defaultFontSize > 10)
                {
                    defaultFontSize = 10;
                }
                result.LabelFontSize = defaultFontSize;

                sz = CrossUtility.Current.TextToolkit.GetTextSize(tabBarButtonLabelText, Double.MaxValue, result.LabelFontSize);  // 9:16 aspect ratio -> 404,718

                result.LabelWidth = sz.Item1;
                result.LabelHeight = sz.Item2;
            }

            else
            {

                // The font is capped at 9 for any width below 300.
                if (defaultFontSize > 9)
                {
                    defaultFontSize = 9;
                }
                result.LabelFontSize = defaultFontSize;

                sz = CrossUtility.Current.TextToolkit.GetTextSize(tabBarButtonLabelText, Double.MaxValue, result.LabelFontSize);  // 9:16 aspect ratio -> 404,718

                result.LabelWidth = sz.Item1;
                result.LabelHeight = sz.Item2;
            }
            return result;
        }

        /// <summary>
        /// Lets callers size the button row without building a grid. It recomputes the same
        /// parameters, so the height matches the buttons the grid creates.
        /// </summary>
        internal static double GetButtonRowHeightRequest()
        {
            var btnParams = GetButtonLayoutKeyParams();
            var sizeRequest = BadgeImageButtonRelativeLayout.GetSizeRequest(btnParams.LabelHeight, btnParams.LabelWidth, btnParams.LabelFontSize);
            // The second item of the size request is used as the row height.
            return sizeRequest.Item2;

        }

    }
}
