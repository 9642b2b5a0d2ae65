using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    /// <summary>
    /// Adds no behaviour to Image; only the type differs.
    /// </summary>
    public class NoFlickerImageView : Image
    {
        public NoFlickerImageView ()
        {
        }
    }
}
