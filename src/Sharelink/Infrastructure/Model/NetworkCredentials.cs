/*
 * Bindable credential set for one device: MAC address, host, user name, password, access code,
 * token and role, plus three remember flags. Each flag setter calls Update, which sets
 * ShouldRemember to true when any flag is set. Setting ShouldRemember to false clears all three
 * flags. The list of CredentialsSavedValues entries is rebuilt from the flags whenever it is read
 * or updated, and ShouldRememberChanged is raised so a parent can react. Static helpers build a
 * new instance with its fields Base64-encoded or decoded. Members marked JsonIgnore are skipped by
 * Newtonsoft serialization.
 */
using Newtonsoft.Json;
using Sharelink.Data.Abstractions.Collections;
using Sharelink.Data.Abstractions.Enums;
using static Sharelink.Data.Abstractions.Icons;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using Lanterex;
using Sharelink.Infrastructure.ViewModels;
using System.Windows.Input;
using System.ComponentModel;

namespace Sharelink.Infrastructure.Model
{
    public class NetworkCredentials : ViewModelBase, ICredentials
    {
        /// <summary>
        /// With no argument, this object's own values are used under a CREDENTIALS-SELF heading;
        /// otherwise the given object's values are used under a CREDENTIALS heading.
        /// </summary>
        public void Print(ICredentials c = null)
        {
            string text = string.Empty;
            text = (c == null) ?
                string.Format("{0}\r\n{1}\r\n{2}\r\n{3}\r\n{4}\r\n{5}",
                "CREDENTIALS-SELF",
                "--------------------------------",
                "Password=" + Password,
                "AccessCode=" + AccessCode,
                "RememberPassword=" + RememberPassword,
                "RememberAccesscode=" + RememberAccesscode) :
                string.Format("{0}\r\n{1}\r\n{2}\r\n{3}\r\n{4}\r\n{5}",
                "CREDENTIALS",
                "--------------------------------",
                "Password=" + c.Password,
                "AccessCode=" + c.AccessCode,
                "RememberPassword=" + c.RememberPassword,
                "RememberAccesscode=" + c.RememberAccesscode);
        }

        string hostName = string.Empty;
        string userName = string.Empty;
        string passWord = string.Empty;
        string accessCode = string.Empty;
        string accessToken = string.Empty;
        [JsonIgnore]
        ObservableRangeCollection<ICredentialsSavedValues> _rememberMeHistoryParametersSaved = new ObservableRangeCollection<ICredentialsSavedValues>();
        string passwordPlaceholderText = string.Empty;
        string _macAddress = string.Empty;
        bool shouldRemember = false;
        bool rememberPassword = false;
        bool rememberAccesscode = false;
        bool rememeberRole = false;
        /// <summary>
        /// Moderator is the starting role. Base64Decode also uses it, and CredentialsSavedValues
        /// resets to it.
        /// </summary>
        Role _role = Role.Moderator;

        public NetworkCredentials()
        {
            // Each of the three commands flips its flag through the property, so notification and
            // Update run and ShouldRemember follows.
            RememberPasswordCommand = new RelayCommand(() =>
                {
                    if (RememberPassword == true)
                    {
                        RememberPassword = false;
                    }
                    else if (RememberPassword == false)
                    {
                        RememberPassword = true;
                    }
                });

            RememberAccesscodeCommand = new RelayCommand(() =>
                {
                    if (RememberAccesscode == true)
                    {
                        RememberAccesscode = false;
                    }
                    else if (RememberAccesscode == false)
                    {
                        RememberAccesscode = true;
                    }
                });

            RememberRoleCommand = new RelayCommand(() =>
                {
                    if (RememberRole == true)
                    {
                        RememberRole = false;
                    }
                    else if (RememberRole == false)
                    {
                        RememberRole = true;
                    }
                });
        }

        /// <summary>
        /// Values go through the property setters, so change notifications are raised. A null or
        /// empty MAC is ignored and the field stays empty.
        /// </summary>
        public NetworkCredentials(string mac, string un, string pw, string ac, Role r) : this()
        {
            this.MacAddress = mac;
            this.Username = un;
            this.Password = pw;
            this.AccessCode = ac;
            this.Role = r;
        }

        /// <summary>
        /// By default the password is written to the field only, so no change notification reaches
        /// bound views.
        /// </summary>
        public void SetPassword(string value, bool raisePropertyChanged = false)
        {
            if (raisePropertyChanged == true)
            {
                this.Password = value;
            }
            else
            {
                passWord = value;
            }
        }

        public string MacAddress
        {
            get { return _macAddress; }
            // A null or empty value is ignored and the old address kept. No change notification is
            // raised in either case.
            set
            {
                if (string.IsNullOrEmpty(value) == false)
                {
                    if (_macAddress != value)
                        _macAddress = value;
                }
            }
        }

        public string HostName
        {
            get { return hostName; }
            set
            {
                hostName = value;
                RaisePropertyChanged(() => HostName);
            }
        }

        public string Username
        {
            get { return userName; }
            set
            {
                userName = value;
                RaisePropertyChanged(() => Username);
            }
        }

        public string Password
        {
            get { return passWord; }
            set
            {
                passWord = value;
                RaisePropertyChanged(() => Password);
            }
        }

        public string AccessCode
        {
            get { return accessCode; }
            set
            {
                accessCode = value;
                RaisePropertyChanged(() => AccessCode);
            }
        }

        [JsonIgnore]
        public string AccessToken
        {
            get { return accessToken; }
            // Line feeds are removed, so "ab\ncd" is stored as "abcd"; carriage returns stay. Null
            // is stored as null, and no change notification is raised.
            set
            {
                if (value != null)
                {
                    accessToken = value.Replace("\n", "");
                }
                else
                {
                    accessToken = value;
                }
            }
        }

        public Role Role
        {
            get { return _role; }
            set
            {
                _role = value;
                RaisePropertyChanged(() => Role);
            }
        }

        [JsonIgnore]
        public ObservableRangeCollection<ICredentialsSavedValues> RememberMeHistoryParametersSaved
        {
            // Each read rebuilds the list and therefore also raises ShouldRememberChanged.
            get
            {
                UpdateRememberMeHistoryParametersSaved();
                return _rememberMeHistoryParametersSaved;
            }
        }

        /// <summary>
        /// For each of the three parameter types: if its flag is set and the list has no entry of
        /// that type, one is added; if the flag is clear, the first entry of that type is removed.
        /// Password and access code entries show "****". The role entry holds the role name and MAC
        /// address from when it was added, so later changes to Role do not alter it. The list must
        /// hold only CredentialsSavedValues, because each entry is cast to read its type.
        /// </summary>
        public void UpdateRememberMeHistoryParametersSaved()
        {
            #region Role
            // if we selected Remember Role, add this param to our list
            if (this.rememeberRole == true)
            {
                // Example: with the role flag clear, the password flag set and a list holding only
                // a Role entry, the Role entry is removed and a Password entry is added.
                if (_rememberMeHistoryParametersSaved.Where(param => (param as CredentialsSavedValues).ParameterType == "Role").Count() == 0)
                {
                    _rememberMeHistoryParametersSaved.Add(new CredentialsSavedValues(this.MacAddress, "Role", this.Role.ToString()));
                }
            }
            // if we didn't select Remember Role, but it's still in our list, remove it
            else if (_rememberMeHistoryParametersSaved.Where(param => (param as CredentialsSavedValues).ParameterType == "Role").Count() > 0)
            {
                _rememberMeHistoryParametersSaved.Remove(_rememberMeHistoryParametersSaved.Where(param => (param as CredentialsSavedValues).ParameterType == "Role").FirstOrDefault());
            }
            #endregion

            #region Password
            // if we selected Remember Password, add this param to our list
            if (this.rememberPassword == true)
            {
                if (_rememberMeHistoryParametersSaved.Where(param => (param as CredentialsSavedValues).ParameterType == "Password").Count() == 0)
                {
                    _rememberMeHistoryParametersSaved.Add(new CredentialsSavedValues(this.MacAddress, "Password", "****"));
                }
            }
            // if we didn't select Remember Password, but it's still in our list, remove it
            else if (_rememberMeHistoryParametersSaved.Where(param => (param as CredentialsSavedValues).ParameterType == "Password").Count() > 0)
            {
                _rememberMeHistoryParametersSaved.Remove(_rememberMeHistoryParametersSaved.Where(param => (param as CredentialsSavedValues).ParameterType == "Password").FirstOrDefault());
            }
            #endregion

            #region AccessCode
            // if we selected Remember Accesscode, add this param to our list
            if (this.rememberAccesscode == true)
            {
                if (_rememberMeHistoryParametersSaved.Where(param => (param as CredentialsSavedValues).ParameterType == "Access Code").Count() == 0)
                {
                    _rememberMeHistoryParametersSaved.Add(new CredentialsSavedValues(this.MacAddress, "Access Code", "****"));
                }
            }
            // if we didn't select Remember Accesscode, but it's still in our list, remove it
            else if (_rememberMeHistoryParametersSaved.Where(param => (param as CredentialsSavedValues).ParameterType == "Access Code").Count() > 0)
            {
                _rememberMeHistoryParametersSaved.Remove(_rememberMeHistoryParametersSaved.Where(param => (param as CredentialsSavedValues).ParameterType == "Access Code").FirstOrDefault());
            }
            #endregion
            
            // If one of the options now selected remove, notify the parent so that the parent can show the credentials section if hidden
            ShouldRememberChanged?.Invoke(this, null);
        }

        public string PasswordPlaceholderText
        {
            get { return passwordPlaceholderText; }
            set
            {
                passwordPlaceholderText = value;
                RaisePropertyChanged(() => PasswordPlaceholderText);
            }
        }

        /// <summary>
        /// Invoked with null event arguments, so handlers cannot rely on a property name.
        /// </summary>
        public event PropertyChangedEventHandler ShouldRememberChanged;

        /// <summary>
        /// The setter raises ShouldRememberChanged only when the value changes.
        /// </summary>
        public bool ShouldRemember
        {
            get { return shouldRemember; }
            set
            {
                bool valuebeforeupdate = shouldRemember;
                shouldRemember = value;
                RaisePropertyChanged(() => ShouldRemember);

                if (valuebeforeupdate != value)
                {
                    ShouldRememberChanged?.Invoke(this, null);
                }

                // The flags are cleared through their fields rather than their properties. The
                // property setters would call Update, which sets ShouldRemember again. Example:
                // all flags false, then RememberPassword = true makes Update set ShouldRemember to
                // true, which raises ShouldRememberChanged because the value changed.
                if (value == false)
                {
                    rememberPassword = value;
                    rememberAccesscode = value;
                    rememeberRole = value;
                    RaisePropertyChanged(() => ShouldRemember);
                    RaisePropertyChanged(() => RememberPassword);
                    RaisePropertyChanged(() => RememberAccesscode);
                    RaisePropertyChanged(() => RememberRole);
                }
            }
        }

        public bool RememberPassword
        {
            get { return rememberPassword; }
            set
            {
                // Update runs even when the value is unchanged, so ShouldRemember is recomputed
                // from all three flags on each set.
                rememberPassword = value;
                RaisePropertyChanged(() => RememberPassword);
                Update();
            }
        }

        public bool RememberAccesscode
        {
            get { return rememberAccesscode; }
            set
            {
                rememberAccesscode = value;
                RaisePropertyChanged(() => RememberAccesscode);
                Update();
            }
        }

        public bool RememberRole
        {
            get { return rememeberRole; }
            set
            {
                rememeberRole = value;
                RaisePropertyChanged(() => RememberRole);
                Update();
            }
        }

        /// <summary>
        /// The button texts and image file names are fixed values and are left out of
        /// serialization.
        /// </summary>
        [JsonIgnore]
        public String ModeratorButtonText
        {
            get
            {
                return "MODERATOR";
            }
        }

        [JsonIgnore]
        public String ParticipantButtonText
        {
            get
            {
                return "PARTICIPANT";
            }
        }

        [JsonIgnore]
        public String ModeratorButtonImage
        {
            get { return "icn_moderator_profile.png"; }
        }

        [JsonIgnore]
        public String ParticipantButtonImage
        {
            get { return "icn_participant_profile.png"; }
        }

        /// <summary>
        /// These properties each return their property's name as a string.
        /// </summary>
        [JsonIgnore]
        public string MacAddressProperty
        {
            get { return "MacAddress"; }
        }

        [JsonIgnore]
        public string UsernameProperty
        {
            get { return "Username"; }
        }

        [JsonIgnore]
        public string PasswordProperty
        {
            get { return "Password"; }
        }

        [JsonIgnore]
        public string AccessCodeProperty
        {
            get { return "AccessCode"; }
        }

        [JsonIgnore]
        public ICommand RememberPasswordCommand { get; private set; }

        [JsonIgnore]
        public ICommand RememberAccesscodeCommand { get; private set; }

        [JsonIgnore]
        public ICommand RememberRoleCommand { get; private set; }

        [JsonIgnore]
        public CredentialState State { get; set; }

        [JsonIgnore]
        public bool PasswordHasBeenClearedBecauseRoleHasNeverBeenSavedFlag { get; set; }

        void Update()
        {
            // Example: password false, access code true, role false gives true, so ShouldRemember
            // becomes true.
            List<bool> newList = new List<bool>(3) { RememberPassword, RememberAccesscode, RememberRole };

            ShouldRemember = newList.Any(i => i == true);
        }

        /// <summary>
        /// Encodes the UTF-8 bytes as Base64, for example "abc" gives "YWJj".
        /// Encoding.UTF8.GetBytes throws ArgumentNullException for a null string.
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Reverses Base64Encode. Input that is not valid Base64 makes Convert.FromBase64String
        /// throw FormatException.
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// The constructor receives the encoded MAC (empty when the source is null), user name,
        /// password and access code. The initializer then copies the remember flags, and each copy
        /// runs Update, so ShouldRemember matches the source. Password, access code and role are
        /// assigned again with the same values. HostName and AccessToken are not copied.
        /// </summary>
        public static NetworkCredentials Base64Encode(ICredentials clone)
        {
            return new NetworkCredentials(
                (clone != null ? Base64Encode(clone.MacAddress) : string.Empty),
                Base64Encode(clone.Username),
                Base64Encode(clone.Password),
                Base64Encode(clone.AccessCode), clone.Role)
            {
                RememberPassword = clone.RememberPassword,
                RememberAccesscode = clone.RememberAccesscode,
                RememberRole = clone.RememberRole,

                Password = Base64Encode(clone.Password),
                AccessCode = Base64Encode(clone.AccessCode),
                Role = clone.Role
            };
        }
        /// <summary>
        /// All four strings are decoded. The role is always Moderator and every remember flag
        /// starts false, whatever the encoded source held.
        /// </summary>
        public static NetworkCredentials Base64Decode(string mac, string un, string pw, string ac)
        {
            var decodedMac = Base64Decode(mac);
            var decodedUn = Base64Decode(un);
            var decodedPw = Base64Decode(pw);
            var decodedAc = Base64Decode(ac);
            return new NetworkCredentials(decodedMac, decodedUn, decodedPw, decodedAc, Role.Moderator);
        }

    }
}
