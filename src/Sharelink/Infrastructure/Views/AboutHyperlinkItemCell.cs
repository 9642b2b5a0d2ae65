using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Class AboutHyperlinkItemCell.
    /// </summary>
    /// <seealso cref="Xamarin.Forms.ViewCell" />
    internal class AboutHyperlinkItemCell : ViewCell
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AboutHyperlinkItemCell"/> class.
        /// </summary>
        public AboutHyperlinkItemCell()
        {
            // The row height is fixed at 44; the view differs only in its blue title.
            Height = 44;
            View = new AboutHyperlinkItemTemplateCellView();
        }
    }
}
