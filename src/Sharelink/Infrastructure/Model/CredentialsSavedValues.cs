/*
 * Represents one remembered credential entry for a device: a role, password or access code, keyed
 * by the device's MAC address and shown as a row with a delete icon. The three values are set once
 * in the constructor and exposed read-only. The command finds the matching device in the
 * discovery's remember-me history and clears the flag and value for this entry's parameter type.
 * If no remember flag is left, it drops the device from the history. It then rebuilds the device's
 * saved-parameter list, raises notifications and saves settings.
 */
using System.Linq;
using System.Windows.Input;
using Lanterex;
using static Sharelink.Data.Abstractions.Icons;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Infrastructure.Model
{
    public class CredentialsSavedValues : ViewModelBase, ICredentialsSavedValues
    {
        private string _macAddress;
        public string MacAddress
        {
            get { return _macAddress; }
        }

        private string _parameterType;
        public string ParameterType
        {
            get { return _parameterType; }
        }

        private string _parameterValue;
        public string ParameterValue
        {
            get { return _parameterValue; }
        }

        public string DeleteIcon
        {
            get { return Row.RemoveFromList; }
        }

        RelayCommand _clearRememberMeAndRemoveFromRememberMeListCommand;
        public ICommand ClearRememberMeAndRemoveFromRememberMeListCommand
        {
            get
            {
                // The command is created on first read and the same instance is returned
                // afterwards.
                return _clearRememberMeAndRemoveFromRememberMeListCommand ?? (_clearRememberMeAndRemoveFromRememberMeListCommand = new RelayCommand(() =>
                    {
                        // The first history device whose MAC address matches is used; if none
                        // matches, the command does nothing.
                        var device = Locator.Current.Discovery.RememberMeHistory.Where(d => d.Model.MacAddress == this.MacAddress).FirstOrDefault();
                        if(device != null)
                        {
                            //clear rememberme bools and params and remove param from list.
                            //also remove this entry from rememberme history list.
                            if (this.ParameterType == "Role")
                            {
                                // ParameterType must match exactly the strings NetworkCredentials
                                // uses when it builds the list ("Role", "Password", "Access
                                // Code"); any other value clears no flag. The role resets to
                                // Moderator, the same default NetworkCredentials starts with.
                                device.Credentials.RememberRole = false;
                                device.Credentials.Role = Data.Abstractions.Enums.Role.Moderator;
                            }
                            else if (this.ParameterType == "Password")
                            {
                                device.Credentials.RememberPassword = false;
                                device.Credentials.Password = string.Empty;
                            }
                            else if (this.ParameterType == "Access Code")
                            {
                                device.Credentials.RememberAccesscode = false;
                                device.Credentials.AccessCode = string.Empty;
                            }

                            // These checks come after the clearing above, so removing the last
                            // remembered parameter also removes the device from the history.
                            if (device.Credentials.RememberRole == false &&
                               device.Credentials.RememberPassword == false &&
                               device.Credentials.RememberAccesscode == false)
                            {
                                Locator.Current.Discovery.RemoveSingleDeviceFromRememberMeHistoryCommand.Execute(device);
                            }

                            // The rebuild sees the flag just cleared and removes the matching
                            // entry, which is this object, from the device's list.
                            device.Credentials.UpdateRememberMeHistoryParametersSaved();
                            // Both notifications are raised from this entry object, not from the
                            // device's credentials or the discovery object.
                            RaisePropertyChanged(() => device.Credentials.RememberMeHistoryParametersSaved);

                            RaisePropertyChanged(() => Locator.Current.Discovery.RememberMeHistoryNotEmpty);

                            // Settings are saved last, so the saved state includes the cleared
                            // flags and any history removal.
                            Locator.Current.Discovery.SaveSettings();
                        }
                    }));
            }
        }

        public CredentialsSavedValues(string macAddress, string parameterType, string parameterValue)
        {
            _macAddress = macAddress;
            _parameterType = parameterType;
            _parameterValue = parameterValue;
        }
    }
}
