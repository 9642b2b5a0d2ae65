/*
 * A share option whose only effect is stopping. Start does nothing and returns false. Stop asks
 * the share content tab to stop this user's content, and the typed overload forwards any content
 * type to the same tab.
 */
using System.Threading.Tasks;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Infrastructure.ViewModels
{
    public class StopPresentingViewModel : ShareableViewModel, IStopPresenting
    {
        private bool _isSharing;

        public StopPresentingViewModel(IDiscoveredDeviceViewModel d, IShareContentTabViewModel p)
            : base(d, p)
        {
            this.Parent = p;
            this.Title = "STOP PRESENTING";
        }

        /// <summary>
        /// Typed as the share content tab so StopSharing can be called on it directly.
        /// </summary>
        public IShareContentTabViewModel Parent { get; private set; }

        public override ShareActionType ShareableType => ShareActionType.StopPresenting;

        public async Task Stop(ShareContentType t)
        {
            await this.Parent.StopSharing(t);
        }

        /// <summary>
        /// The setter raises the change notification; no code here assigns it.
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

        public override void Dispose()
        {
        }

        public override async Task<bool> Start()
        {
            return await Task.FromResult(false);
        }

        public override async Task Stop()
        {
            await this.Parent.StopSharing(ShareContentType.My);
        }
    }
}
