/*
 * Contract for connecting to a device, adding a manual device and closing the dialog, plus a
 * delegate for extended credential requests.
 */
using Lanterex.Platform.Net;
using Sharelink.Data.Abstractions.ViewModels;
using System.Threading.Tasks;

namespace Sharelink.Data.Abstractions.Services
{
    public delegate void AuthenticationRequiredExtendedEventHandler(object sender, ICredentialExtendedEventArg e);

    public interface IAuthenticationService
    {
        int SuggestedDestinationPageIndex { get; }

        Task<bool> TryConnect(IDiscoveredDeviceViewModel device);

        Task AddManualDevice();

        Task CloseDialog();

        IDiscoveredDeviceViewModel CreateManulDevice();
    }
}
