using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Class AboutMenuItemCell.
    /// </summary>
    /// <seealso cref="Xamarin.Forms.ViewCell" />
    internal class AboutMenuItemCell : ViewCell
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AboutMenuItemCell"/> class.
        /// </summary>
        public AboutMenuItemCell()
        {
            // The row height is fixed at 44, the same height used by the other title cells.
            Height = 44;
            View = new AboutMenuItemTemplateCellView();
        }
    }
}
