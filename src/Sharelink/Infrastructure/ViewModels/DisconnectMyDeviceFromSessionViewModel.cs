/*
 * A share option that only stops sharing. Start never begins anything and returns false, while
 * Stop asks the device info tab to stop sharing the user's own content (ShareContentType.My). The
 * overload taking a content type forwards whatever type it is given to the same parent.
 */
using System.Threading.Tasks;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Infrastructure.ViewModels
{
    public class DisconnectMyDeviceFromSessionViewModel : ShareableViewModel, IDisconnectMyDeviceFromSession
    {
        private bool _isSharing;

        public DisconnectMyDeviceFromSessionViewModel(IDiscoveredDeviceViewModel d, IDeviceInfoTabViewModel p)
            : base(d, p)
        {
            this.Parent = p;
            this.Title = "DISCONNECT FROM DEVICE";
        }

        public override ShareActionType ShareableType => ShareActionType.DisconnectMyDeviceFromSession;

        public async Task Stop(ShareContentType t)
        {
            await this.Parent.StopSharing(t);
        }

        /// <summary>
        /// The setter stores the flag and raises the change notification itself; nothing in this
        /// class assigns it.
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
            await this.Parent.StopSharing(ShareContentType.My);
        }
    }
}
