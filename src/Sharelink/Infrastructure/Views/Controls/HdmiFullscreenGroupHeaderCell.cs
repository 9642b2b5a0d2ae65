namespace Sharelink.Infrastructure.Views.Controls
{
    /// <summary>
    /// Group header of the full-screen HDMI list; shows the group's key like the manage-content
    /// header.
    /// </summary>
    public class HdmiFullscreenGroupHeaderCell : ManageContentGroupHeaderCell
    {
    }
}
