/*
 * Builds list-row content as a two-column grid, with a bold title label on the left and an image
 * bound to IconRight on the right. The base view calls the virtual CreateTitle from its
 * constructor, so a subclass changes the title only by overriding that method. The hyperlink
 * variant gives the title a different colour, while the menu variant keeps the base title
 * unchanged.
 */
using Xamarin.Forms;
using Sharelink.Infrastructure.Views.Controls;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Class AboutMenuItemTemplateCellView.
    /// </summary>
    /// <seealso cref="Sharelink.Infrastructure.Views.NameSubTitleCellView" />
    internal class AboutMenuItemTemplateCellView : NameSubTitleCellView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AboutMenuItemTemplateCellView"/> class.
        /// </summary>
        public AboutMenuItemTemplateCellView()
        {
        }
    }

    /// <summary>
    /// Class AboutHyperlinkItemTemplateCellView.
    /// </summary>
    /// <seealso cref="Sharelink.Infrastructure.Views.NameSubTitleCellView" />
    internal class AboutHyperlinkItemTemplateCellView : NameSubTitleCellView
    {
        /// <summary>
        /// The CreateTitle.
        /// </summary>
        /// <returns>The <see cref="SharelinkLabel"/>.</returns>
        protected override SharelinkLabel CreateTitle()
        {
            // Matches the base title except for the colour. It runs from the base constructor,
            // before any field of this class is set, so it may rely only on the shared
            // SharelinkApp helpers.
            var label = SharelinkApp.Labels.GetLabel("Title", Color.FromHex("#0053AD"), FontAttributes.Bold, SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Small, NamedSize.Small), null);
            label.VerticalOptions = LayoutOptions.Center;
            return label;
        }
    }

    /// <summary>
    /// Class NameSubTitleCellView.
    /// </summary>
    /// <seealso cref="Xamarin.Forms.ContentView" />
    internal class NameSubTitleCellView : ContentView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NameSubTitleCellView"/> class.
        /// </summary>
        public NameSubTitleCellView()
        {
            // This virtual call goes to the subclass override even though the subclass constructor
            // has not run yet.
            var title = CreateTitle();
            var subTitle = SharelinkApp.Labels.GetLabel("SubTitle", Color.Black, FontAttributes.None, SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Small, NamedSize.Small), null);
            subTitle.VerticalOptions = LayoutOptions.Center;

            Image imgRight = new Image
            {
                HorizontalOptions = LayoutOptions.End,
            };

            // The image source comes from the IconRight property of the cell's binding context, so
            // it follows whichever item the row is bound to.
            imgRight.SetBinding(Image.SourceProperty, "IconRight");

            Content = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition {
                        // Star widths split the row 9 to 1. For example, a 400-unit-wide row gives
                        // the text column 360 and the image column 40.
                        Width = new GridLength(9, GridUnitType.Star)
                    },
                    new ColumnDefinition{
                        Width = new GridLength(1, GridUnitType.Star)
                    }
                }
            };

            // Goes into column 0 and centres the title vertically within the row.
            var leftImageText = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Children =
                { title }
            };

            // Goes into column 1 and is aligned to the end of that narrow column, so the icon sits
            // at the right edge of the row.
            var rightImage = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Children ={
                    imgRight
                }
            };

            (Content as Grid).Children.Add(leftImageText, 0, 0);
            (Content as Grid).Children.Add(rightImage, 1, 0);

            (Content as Grid).Children[1].HorizontalOptions = LayoutOptions.End;
        }

        /// <summary>
        /// The CreateTitle.
        /// </summary>
        /// <returns>The <see cref="SharelinkLabel"/>.</returns>
        protected virtual SharelinkLabel CreateTitle()
        {
            // The default title is bold black text at the Small named size, passed as both size
            // arguments to GetNamedSize.
            var label = SharelinkApp.Labels.GetLabel("Title", Color.Black, FontAttributes.Bold, SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Small, NamedSize.Small), null);
            label.VerticalOptions = LayoutOptions.Center;
            return label;
        }
    }
}
