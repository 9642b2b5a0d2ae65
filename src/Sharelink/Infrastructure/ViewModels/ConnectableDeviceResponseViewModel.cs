/*
 * Carries the outcome of a connect attempt back to the owning connectable device view model. It
 * holds the success flag, error and device from the base response type. It adds the status
 * reported by device events, the credentials tried, a bounded attempt counter and whether the
 * device was already known. Every property except ConnectStatus and Parent raises PropertyChanged
 * when set, so bindings update.
 */
namespace Sharelink.Infrastructure.ViewModels
{
    using Data.Abstractions.ViewModels;
    using Model;
    using System;
    using System.Linq.Expressions;

    public class ConnectableDeviceResponseViewModel : ResponseViewModel<IDiscoveredDeviceViewModel>, IConnectableDeviceResponseViewModel
    {
        int _attempts;
        public ConnectableDeviceResponseViewModel(IConnectableDeviceViewModel parent)
        {
            Parent = parent;
        }

        bool _deviceAlreadyExists;
        public bool DeviceAlreadyExists
        {
            get
            {
                return _deviceAlreadyExists;
            }
            set
            {
                _deviceAlreadyExists = value;
                RaisePropertyChanged(() => DeviceAlreadyExists);
            }
        }

        const int MAX_ATTEMPT = 3;
        public int Attempts
        {
            get
            {
                return _attempts;
            }
            set
            {
                // Clamps every write to 0..MAX_ATTEMPT. With the counter at 3, ++Attempts writes 4
                // and stores 3; writing -1 stores 0. The owner's MAXIMUM_ATTEMPTS check uses >=,
                // so it can only fire while that constant is not above MAX_ATTEMPT.
                if (value >= MAX_ATTEMPT)
                {
                    _attempts = MAX_ATTEMPT;
                }
                else if (value <= 0)
                {
                    _attempts = 0;
                }
                else
                {
                    _attempts = value;
                }
                RaisePropertyChanged(() => Attempts);
            }
        }

        string password = string.Empty;
        string accessCode = string.Empty;
        string hostname = string.Empty;

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
                RaisePropertyChanged(() => Password);
            }
        }

        public string HostName
        {
            get
            {
                return hostname;
            }
            set
            {
                // Trims surrounding whitespace, so "  host  " is stored as "host"; null and empty
                // values are stored unchanged.
                hostname = !string.IsNullOrEmpty(value) ? value.Trim() : value;
                RaisePropertyChanged(() => HostName);
            }
        }

        /// <summary>
        /// Plain auto-property, so assigning it raises no PropertyChanged; the device event
        /// handlers set it before the status check reads it.
        /// </summary>
        public Data.Abstractions.Enums.ConnectStatus ConnectStatus { get; set; }

        public IConnectableDeviceViewModel Parent { get; private set; }
    }
}
