using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    /// <summary>
    /// The app's label. The Android renderer loads FontFamily as an asset font and keeps FontSize
    /// in dips.
    /// </summary>
    public class SharelinkLabel : Label
    {
        public SharelinkLabel()
        {
        }

        /// <summary>
        /// Picks an OpenSans face from the attributes, as BorderlessEntry does: Italic and Bold get
        /// their own faces, every other value uses Regular.
        /// </summary>
        public SharelinkLabel(FontAttributes attributes)
        {
            FontAttributes = attributes;
            if (attributes == FontAttributes.Italic)
                FontFamily = SharelinkApp.Font.Family.OpenSansItalic;
            else
                FontFamily = attributes == FontAttributes.Bold ? SharelinkApp.Font.Family.OpenSansSemiBold : SharelinkApp.Font.Family.OpenSansRegular;
        }
    }
}
