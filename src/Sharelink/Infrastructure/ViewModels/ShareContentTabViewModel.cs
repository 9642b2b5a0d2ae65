/*
 * Builds the share content tab, which lists the ways to present on the connected device and passes
 * messages on to them. GetOptions picks a fixed set of option view models by platform, each given
 * the discovered device and this tab as parent. Incoming messages go to every option, and stop
 * requests go up to the parent page. Disposal is guarded so the base cleanup runs at most once.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanterex;
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;

namespace Sharelink.Infrastructure.ViewModels
{
    public class ShareContentTabViewModel : MediaOptionTabViewModel, IShareContentTabViewModel
    {
        private bool disposed;

        public ShareContentTabViewModel(IDiscoveredDeviceViewModel d, IMediaOptionPageViewModel p)
            : base(d, p)
        {
            this.Title = TabText.SHARE_CONTENT;
            this.SubTitle = "Let's start presenting content with the following:";
        }

        /// <summary>
        /// Each option is cast to the concrete ShareableViewModel to reach its handler, so every
        /// entry in ShareOptions must derive from that class or the cast throws.
        /// </summary>
        public override void OnMessageReceived(IMessageEventArgs e)
        {
            foreach (IShareableViewModel sbvm in this.ShareOptions)
            {
                ((ShareableViewModel)sbvm).OnMessageReceived(e);
            }
        }

        public override string ImageSource => "icn_tab_share.png";

        protected override List<IShareableViewModel> GetOptions()
        {
            // All options share the one device reference read here.
            IDiscoveredDeviceViewModel d1 = this.DiscoveredDevice;

            // iOS gets five options: screen, HDMI, local or cloud files, camera and stop
            // presenting.
            if (CrossDeviceInfo.Current.Platform == Platform.iOS)
            {
                return new List<IShareableViewModel>(5)
                {
                    new ScreenViewModel(d1, this),
                    new HdmiViewModel(d1, this),
                    new LocalOrCloudButtonFilesViewModel(d1, this),
                    new CameraViewModel(d1, this),
                    new StopPresentingViewModel(d1, this)
                };
            }
            else if (CrossDeviceInfo.Current.Platform == Platform.Android)
            {
                // Android adds website sharing and separate cloud and local file buttons, eight
                // options in all.
                return new List<IShareableViewModel>(8)
                {
                    new ScreenViewModel(d1, this),
                    new HdmiViewModel(d1, this),
                    new LocalOrCloudButtonFilesViewModel(d1, this),
                    new CameraViewModel(d1, this),
                    new WebsiteViewModel(d1, this),
                    new StopPresentingViewModel(d1, this),
                    new CloudFilesButtonViewModel(d1, this),
                    new LocalFilesButtonViewModel(d1, this)
                };
            }
            else if (CrossDeviceInfo.Current.Platform == Platform.WPFxUWP)
            {
                // The WPFxUWP platform offers applications and file sharing but no stop option;
                // the WindowsClassic list is the same plus stop presenting.
                return new List<IShareableViewModel>(4)
                {
                    new ScreenViewModel(d1, this),
                    new ApplicationsViewModel(d1, this),
                    new ShareFileViewModel(d1, this),
                    new HdmiViewModel(d1, this)
                };
            }
            else if (CrossDeviceInfo.Current.Platform == Platform.WindowsClassic)
            {
                return new List<IShareableViewModel>(6) 
                {
                    new ScreenViewModel(d1, this),
                    new ApplicationsViewModel(d1, this),
                    new ShareFileViewModel(d1, this),
                    new HdmiViewModel(d1, this),
                    new StopPresentingViewModel(d1, this)
                };
            }

            // Any other platform gets an empty list, so the tab shows no options.
            return new List<IShareableViewModel>(0);
        }

        public override MediaTabOptionType MediaTabOptionId => MediaTabOptionType.Share;

        /// <summary>
        /// The tab stops nothing itself; it forwards the content type to its parent page.
        /// </summary>
        public override async Task StopSharing(ShareContentType c)
        {
            await this.Parent.StopSharing(c);
        }

        protected override void Dispose(bool disposing)
        {
            // A second call returns early, so the base class is disposed only once.
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;
            base.Dispose(this.disposed);
        }
    }
}
