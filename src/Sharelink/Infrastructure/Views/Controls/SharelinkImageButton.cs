/*
 * Button subclass whose constructor adds no settings beyond those of SharelinkButtonBase.
 */
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class SharelinkImageButton : SharelinkButtonBase
    {
        public SharelinkImageButton(string fileSource = "")
        {
        }
    }
}
