/*
 * Reuses the screen sharing behaviour and changes only the title, the share action type and the
 * row icon. A website share therefore runs through the same start and stop path as screen sharing.
 */
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Infrastructure.ViewModels
{
    public class WebsiteViewModel : ScreenViewModel, IWebsiteViewModel
    {
        public WebsiteViewModel(IDiscoveredDeviceViewModel d, IShareContentTabViewModel parent)
            : base(d, parent)
        {
            this.Title = "SHARE WEBSITE";
        }

        public override ShareActionType ShareableType => ShareActionType.Website;

        public override string RowHeaderIcon => "icn_home_web.png";
    }
}
