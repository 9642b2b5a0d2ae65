/*
 * View model contract for adding a device by IP address. An attempt raises AttemptAddManualDevice,
 * and cancelling raises Canceled.
 */
using System;
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
    public interface IAddManualDeviceViewModel
    {
        event EventHandler<IAddManualDeviceResponseViewModel> AttemptAddManualDevice;
        event EventHandler Canceled;

        ICommand AddCommand { get; }

        ICommand DoneCommand { get; }

        string IPAddress { get; set; }

        string Message { get; set; }
    }
}
