/*
 * View model contract for entering an access code. It provides keypad buttons, code fields, add
 * and remove commands, a target device and the entered digits as an int list.
 */
using Lanterex.Platform.Abstractions;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
    public interface IAccesCodeDeviceViewModel :
        IViewModelBase
    {
        ICommand AddCommand { get; }

        ICommand RemoveCommand { get; }

        IList<IAccessCodeButton> Keypad { get; }

        IList<IAccessCodeField> KeyCode { get; }

        /// <summary>
        /// ClearKeyPad takes a delay in milliseconds, with 200 as the default.
        /// </summary>
        Task ClearKeyPad(int millisecondsDelay = 200);

        void SetDevice(IDiscoveredDeviceViewModel d);

        List<int> AccessCodeEntryList { get; }
    }
}
