using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    /// <summary>
    /// Group header of the manage-content list: the group's key (the sharing user's name).
    /// </summary>
    public class ManageContentGroupHeaderCell : ViewCell
    {
        public ManageContentGroupHeaderCell()
        {
            var label = new SharelinkLabel
            {
                TextColor = Color.DarkGray,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(16, 0)
            };
            label.SetBinding(Label.TextProperty, "Key");
            View = label;
        }
    }
}
