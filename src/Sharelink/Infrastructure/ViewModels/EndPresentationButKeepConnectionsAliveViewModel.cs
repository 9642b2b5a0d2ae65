/*
 * A share option on the presentation tab that ends the presentation. Stop asks the tab to stop all
 * content, while the overload forwards a content type chosen by the caller. Start begins nothing
 * and returns false. Its parent is a presentation tab rather than the device info tab.
 */
using System.Threading.Tasks;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Infrastructure.ViewModels
{
    public class EndPresentationButKeepConnectionsAliveViewModel : ShareableViewModel, IEndPresentationButKeepConnectionsAlive
    {
        private bool _isSharing;

        public EndPresentationButKeepConnectionsAliveViewModel(IDiscoveredDeviceViewModel d, IPresentationTabViewModel p)
            : base(d, p)
        {
            this.Parent = p;
            this.Title = "END PRESENTATION";
        }

        public override ShareActionType ShareableType => ShareActionType.EndPresentationButKeepConnectionsAlive;

        /// <summary>
        /// Lets a caller end only one kind of content, e.g. ShareContentType.My, whereas the
        /// parameterless Stop always passes All.
        /// </summary>
        public async Task Stop(ShareContentType t)
        {
            await this.Parent.StopSharing(t);
        }

        /// <summary>
        /// The setter raises the change notification; nothing here assigns it.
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

        public IPresentationTabViewModel Parent { get; private set; }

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
