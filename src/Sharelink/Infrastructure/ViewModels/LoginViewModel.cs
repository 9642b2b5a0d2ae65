/*
 * Edits and saves the user's display name and pushes it to a connected device. The constructor
 * starts from the saved settings name, or the device name when that is blank. The Name setter cuts
 * every value to MaxLength. LoginCommand trims the name, stores it with the UTC time in Settings
 * and, when settings say a device is connected and the first recently used device is connected,
 * sends SetUserName over its socket. IsBusy and Message frame the command for the view.
 */
namespace Sharelink.Infrastructure.ViewModels
{
    using Sharelink.Infrastructure.Model;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Lanterex;
    using Sharelink.Data.Abstractions;
    using Sharelink.Plugin.Abstractions;
    using Sharelink.Data.Abstractions.ViewModels;
    using Sharelink.Data.Abstractions.Websocket;
    using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
    using System.Linq;
    using System;
    using Sharelink.Plugin.Utility;

    public class LoginViewModel : ViewModelBase, ILoginViewModel
    {
        /// <summary>
        /// Exposed through MaxLength; the Name setter cuts longer values to this many characters.
        /// </summary>
        public const int MAX_LENGTH = 16;
        public const int MAX_HOSTNAME_LENGTH = 63;
        public const int MAX_PASSWORD_LENGTH = 64;

        private string _message = string.Empty;
        private string _name = string.Empty;
        private ICommand _loginCommand;

        public int MaxLength
        {
            get { return MAX_LENGTH; }
        }

        public string LastValidDeviceName { get; set; }

        public LoginViewModel()
        {
            Title = "PROFILE";
            // A fresh instance has no LastValidDeviceName, so it starts as the platform's device
            // name.
            if (String.IsNullOrEmpty(LastValidDeviceName))
            {
                LastValidDeviceName = CrossUtility.Current.DeviceName;
            }
            // A saved name wins; a null, empty or whitespace-only saved name falls back to the
            // device name.
            _name = Settings.Current.UserName;
            if (String.IsNullOrWhiteSpace(_name))
            {
                _name = LastValidDeviceName;
            }
        }
     
        public string LastLoginDisplay
        {
            get
            {
                // A blank saved name reads as "Never", whatever LastLogin holds.
                if (string.IsNullOrWhiteSpace(Settings.Current.UserName))
                {
                    return "Never";
                }
                return Settings.Current.LastLogin.ToString();
            }
        }

        public ICommand LoginCommand
        {
            get
            {
                return _loginCommand ?? (_loginCommand = new RelayCommand(async () =>
                {
                    IsBusy = true;
                    Message = "Signing in...";
                    // Whitespace-only input reverts to the trimmed last valid name. Otherwise,
                    // input such as "  Ann  " becomes "Ann" and is remembered as the new last
                    // valid name.
                    if (String.IsNullOrWhiteSpace(Name))
                    {
                        Name = LastValidDeviceName.Trim();
                    }
                    else
                    {
                        // Assigning through the setter also truncates, so a 20-character trimmed
                        // name is stored as its first 16 characters before it is saved.
                        Name = Name.Trim();
                        LastValidDeviceName = Name;
                    }
                    // The response is built locally with Success set to true, so the block below
                    // runs on each execution.
                    var loginResponse = new LoginResponse { Success = true };
                    loginResponse.Value = new User { Name = Name.Trim() };
                    if (loginResponse != null && loginResponse.Success)
                    {
                        Message = String.Empty;
                        Settings.Current.UserName = Name;
                        Settings.Current.LastLogin = DateTime.UtcNow;
                        if (Settings.Current.IsConnectedToDevice)
                        {
                            // Only the first entry of MyRecentlyUsedDevices is considered; no
                            // message is sent if it is missing or not connected.
                            var device = Locator.Current.Discovery.MyRecentlyUsedDevices.FirstOrDefault();
                            if (device != null && device.IsConnected)
                            {
                                await device.Socket.SendMessage(MessageCenter.Message.SetUserName(device.Socket.ConnectionID,Name));
                            }
                        }
                    }
                    IsBusy = false;
                    await Task.Delay(1);
                }));
            }
        }


        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                RaisePropertyChanged(() => Message);
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // Worked example: a 20-character value keeps its first 16 characters. A null,
                // empty or short value is stored as given.
                if (String.IsNullOrEmpty(value) || value.Length <= MaxLength)
                {
                    _name = value;
                }
                else
                {
                    _name = value.Substring(0, MaxLength);
                }
                RaisePropertyChanged(() => Name);
            }
        }
    }
}
