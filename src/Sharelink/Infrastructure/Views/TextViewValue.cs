using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Class TextViewValue.
    /// </summary>
    /// <seealso cref="Xamarin.Forms.TextCell" />
    public class TextViewValue : TextCell
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TextViewValue"/> class.
        /// </summary>
        public TextViewValue()
        {
            // Only the detail line is greyed; the main text keeps the platform default colour.
            DetailColor = Color.FromHex("#979797");
        }
    }
}
