/*
 * A share option that ends the whole session. Start does nothing and returns false. Stop asks the
 * device info tab to stop sharing all content (ShareContentType.All) rather than only this user's.
 */
using System.Threading.Tasks;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Infrastructure.ViewModels
{
    public class EndPresentationAndDisconnectEveryoneViewModel : ShareableViewModel, IEndPresentationAndDisconnectEveryone
    {
        private bool _isSharing;

        public EndPresentationAndDisconnectEveryoneViewModel(IDiscoveredDeviceViewModel d, IDeviceInfoTabViewModel p)
            : base(d, p)
        {
            this.Parent = p;
            // The title carries a CRLF so it shows on two lines.
            this.Title = "DISCONNECT EVERYONE &\r\nEND SESSION";
        }

        public override ShareActionType ShareableType => ShareActionType.EndPresentationAndDisconnectEveryone;

        /// <summary>
        /// The setter stores the flag and raises the change notification; no code here assigns it.
        /// </summary>
        public override bool IsSharing
        {
            get { return _isSharing; }
            protected set
            {
                _isSharing = value;
                this.RaisePropertyChanged(() => IsSharing);
            }
        }

        public IDeviceInfoTabViewModel Parent { get; private set; }

        public override void Dispose()
        {
        }

        public override async Task<bool> Start()
        {
            return await Task.FromResult(false);
        }

        public override async Task Stop()
        {
            await this.Parent.StopSharing(ShareContentType.All);
        }
    }
}
