using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Class CardView.
    /// </summary>
    /// <seealso cref="Xamarin.Forms.Frame" />
    internal class CardView : Frame
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CardView"/> class.
        /// </summary>
        public CardView()
        {
            Padding = 0;
            BackgroundColor = Color.White;
            CornerRadius = 0;
            // Only iOS drops the shadow and border; other platforms keep the Frame defaults.
            if(Device.RuntimePlatform == "iOS")
            {
                HasShadow = false;
                BorderColor = Color.Transparent;
            }
        }
    }
}
