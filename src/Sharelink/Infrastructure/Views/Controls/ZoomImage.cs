using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    /// <summary>
    /// The image of the photo preview page; zooming is left to the platform (no renderer here).
    /// </summary>
    public class ZoomImage : Image
    {
    }
}
