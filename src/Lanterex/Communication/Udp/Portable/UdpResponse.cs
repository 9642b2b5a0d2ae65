/*
 * Holds one device's reply to the UDP discovery broadcast as text fields. Code in the same
 * assembly fills these through internal setters. AccessMode has a public setter that turns a raw
 * "mode*auth" reply into the name of an access mode enum member. The constructor gives non-empty
 * defaults for the confirm, access and presentation modes, and sets the fallback access mode that
 * the setter uses. Index names the positions of reply fields, and ToString gives a one-line
 * summary.
 */
using Sharelink.Data.Abstractions.Enums;
using System;
using System.Linq;

namespace Lanterex.Communication.Udp.Portable
{
    public struct UdpResponse
    {
        string _ipAddress;
        string _MacAddress;
        string _PartNumber;
        string _Firmware;
        string _fullFirmware;
        string _HostName;
        string _HasAdminPassword;
        string _connectionCount;
        string _confirmMode;
        string _accessMode;
        bool _isUnicast;
        string _presentationMode;
        string _ipAddressA;
        string _ipAddressB;
        string _macAddressA;
        string _macAddressB;
        bool _passwordMaskMode;
        /// <summary>
        /// Fallback used by the AccessMode setter, set only in the constructor; a
        /// default(UdpResponse) value instead holds the enum's zero value here and null in every
        /// string field.
        /// </summary>
        Sharelink.Data.Abstractions.Enums.AccessMode defaultAccessMode;

        /// <summary>
        /// Gives each string field a non-null start: most are empty, ConfirmMode and AccessMode
        /// start as "0", PresentationMode as "disabled", and both bool flags start false.
        /// </summary>
        public UdpResponse(string fake = null)
        {
            _ipAddress = string.Empty;
            _MacAddress = string.Empty;
            _PartNumber = string.Empty;
            _Firmware = string.Empty;
            _fullFirmware = string.Empty;
            _HostName = string.Empty;
            _HasAdminPassword = string.Empty;
            _connectionCount = string.Empty;
            _confirmMode = "0";
            _accessMode = "0";
            defaultAccessMode = Sharelink.Data.Abstractions.Enums.AccessMode.AuthenticatedAdmin;
            _isUnicast = false;
            _presentationMode = "disabled";
            _ipAddressA = string.Empty;
            _ipAddressB = string.Empty;
            _macAddressA = string.Empty;
            _macAddressB = string.Empty;
            _passwordMaskMode = false;
        }

        public bool IsUnicast { get { return _isUnicast; } internal set { _isUnicast = value; } }
        public string IPAddress { get { return _ipAddress; } internal set { _ipAddress = value; } }
        public string IPAddressA { get { return _ipAddressA; } internal set { _ipAddressA = value; } }
        public string IPAddressB { get { return _ipAddressB; } internal set { _ipAddressB = value; } }
        public string MacAddress { get { return _MacAddress; } internal set { _MacAddress = value; } }
        public string MacAddressA { get { return _macAddressA; } internal set { _macAddressA = value; } }
        public string MacAddressB { get { return _macAddressB; } internal set { _macAddressB = value; } }
        public string PartNumber { get { return _PartNumber; } internal set { _PartNumber = value; } }
        public string Firmware { get { return _Firmware; } internal set { _Firmware = value; } }
        public string FullFirmwareVersion { get { return _fullFirmware; } internal set { _fullFirmware = value; } }
        public string HostName { get { return _HostName; } internal set { _HostName = value; } }
        public string HasAdminPassword { get { return _HasAdminPassword; } internal set { _HasAdminPassword = value; } }
        public string ConnectionCount { get { return _connectionCount; } internal set { _connectionCount = value; } }
        public string ConfirmMode { get { return _confirmMode; } internal set { _confirmMode = value; } }
        public string PresentationMode { get { return _presentationMode; } internal set { _presentationMode = value; } }
        public bool PasswordMaskMode { get { return _passwordMaskMode; } internal set { _passwordMaskMode = value; } }

        /// <summary>
        /// Position constants for reply fields. Several names share a value, such as 0 for
        /// PartNumber, ModelName and ConfirmMode, so a number alone does not tell which field is
        /// meant.
        /// </summary>
        internal static class Index
        {
            public const int PartNumber = 0;
            public const int Firmware = 1;
            public const int HostName = 2;
            public const int ModelName = 0;
            public const int ConfirmMode = 0;
            public const int AccessMode = 1;
            public const int Password = 2;
            public const int MAC_A = 3;
            public const int MAC_B = 4;
            public const int IP_A = 5;
            public const int IP_B = 6;
            public const int ConnectionCount = 7;
            public const int PresentationMode = 8;
            public const int PasswordMask = 9;
            public const int FullFirmwareVersion = 10;
        }

        /// <summary>
        /// Separator between the two numbers of an access mode reply.
        /// </summary>
        static char[] delim = new[] { '*' };
        /// <summary>
        /// Unlike the other properties, this one has a public setter. It stores an enum member name
        /// rather than the raw text; the only exception is the "0" set by the constructor.
        /// </summary>
        public string AccessMode
        {
            get { return _accessMode; }
            set
            {
                // assign default mode if response value is empty or null
                if (string.IsNullOrEmpty(value))
                    _accessMode = defaultAccessMode.ToString();

                // A reply without '*' falls back to the default. A reply with '*' changes the
                // field only when it splits into exactly two integers.
                if (!string.IsNullOrEmpty(value))
                {

                    if (value.ToCharArray().Any(c => c == delim[0]))
                    {
                        // RemoveEmptyEntries drops empty pieces, so "3*2*" still gives two values.
                        // "*3" gives only one, and the field is left unchanged.
                        var values = value.Split(delim, System.StringSplitOptions.RemoveEmptyEntries);  //split accessmode response value by `*` token

                        if (values.Length == 2) //parse values of splitted array of accessmode
                        {
                            int DeviceAccessMode = -1;
                            int DeviceAuthenticationMode = -1;

                            // If either part is not an integer, as in "3*x", no branch runs and
                            // _accessMode keeps its previous value.
                            if (int.TryParse(values[0], out DeviceAccessMode)   // Parse first value of array that is Device Access mode factory(1)/User(2)/Controlled(3)...
                                && int.TryParse(values[1], out DeviceAuthenticationMode)) // Parse second value of array that is Device Authentication  mode Admin(1)/None(2)...
                            {
                                // "1*5" gives Factory and "2*9" gives User, because the second
                                // number is read only when the first is 3; "3*2" gives
                                // UnauthenticatedUser.
                                switch (DeviceAccessMode)   //Access mode returned by device "One or more access modes are disabled" Factory = 1, User = 2,' Controled = 3      
                                {
                                    case 1:
                                        _accessMode = Sharelink.Data.Abstractions.Enums.AccessMode.Factory.ToString();  //Operational Mode is changed to factory
                                        break;
                                    case 2:
                                        _accessMode = Sharelink.Data.Abstractions.Enums.AccessMode.User.ToString();  //Operational mode is changed to user
                                        break;
                                    case 3:
                                        switch (DeviceAuthenticationMode) //Operational mode is changed to controlled...have two modes Admin = 1, None = 2
                                        {
                                            case 1:
                                                _accessMode = Sharelink.Data.Abstractions.Enums.AccessMode.AuthenticatedAdmin.ToString(); //Authenticated Admin
                                                break;
                                            case 2:
                                                _accessMode = Sharelink.Data.Abstractions.Enums.AccessMode.UnauthenticatedUser.ToString(); //Unauthenticated User
                                                break;
                                            // Any other authentication number under mode 3, such
                                            // as "3*7", also maps to AuthenticatedAdmin.
                                            default:
                                                _accessMode = Sharelink.Data.Abstractions.Enums.AccessMode.AuthenticatedAdmin.ToString();
                                                break;

                                        }
                                        break;
                                    // A first number outside 1 to 3, such as "4*1", takes
                                    // defaultAccessMode.
                                    default:
                                        _accessMode = defaultAccessMode.ToString();
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        _accessMode = defaultAccessMode.ToString();
                    }
                }
            }
        }



        /// <summary>
        /// Joins part number, host name, IP address and MAC address with ", "; an empty field still
        /// keeps its separators.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}, {3}", PartNumber, HostName, IPAddress, MacAddress);
        }
    }

}
