using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Class NameSubTitleCell.
    /// </summary>
    /// <seealso cref="Xamarin.Forms.ViewCell" />
    internal class NameSubTitleCell : ViewCell
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NameSubTitleCell"/> class.
        /// </summary>
        public NameSubTitleCell()
        {
            // This is a fixed 44-unit row, so the list needs uneven row heights enabled for it to
            // take effect.
            Height = 44;
            View = new NameSubTitleCellView();
        }
    }
}
