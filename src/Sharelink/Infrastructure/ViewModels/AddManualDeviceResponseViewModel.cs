/*
 * Response view model carrying a discovered device; it adds nothing to its generic base except
 * implementing the manual-device response interface.
 */
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Model;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Infrastructure.ViewModels
{
    public class AddManualDeviceResponseViewModel : ResponseViewModel<IDiscoveredDeviceViewModel>, IAddManualDeviceResponseViewModel
    {
        public AddManualDeviceResponseViewModel()
        {
        }
    }
}
