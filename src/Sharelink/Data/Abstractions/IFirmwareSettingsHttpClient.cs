/*
 * Refreshes a device's firmware settings and reports success as a bool. One overload also takes an
 * explicit host name or IP address.
 */
using Sharelink.Data.Abstractions.ViewModels;
using System.Threading.Tasks;

namespace Sharelink.Data.Abstractions
{
    public interface IFirmwareSettingsHttpClient
    {
        Task<bool> RefreshAsync(IDiscoveredDeviceViewModel device);
        Task<bool> RefreshAsync(IDiscoveredDeviceViewModel device, string hostNameOrIpAddress);
    }
}
