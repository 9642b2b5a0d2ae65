// Stands in for the meeting-room presentation device: the values it reports, from the command
// line as `--name value`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Device
{
    /// <summary>
    /// What the device says about itself in its discovery reply and its settings.json.
    /// </summary>
    public class DeviceOptions
    {
        /// <summary>
        /// Name, default and meaning of each option, in the order the usage text lists them.
        /// </summary>
        static readonly string[][] Known =
        {
            new[] { "part-number", "60-1943-01", "part number (60-1943, 60-1679 or 60-1877 are the ones the app accepts)" },
            new[] { "firmware", "1.5.0.20", "firmware version (discovery reply and /unit/version)" },
            new[] { "host-name", "room-1", "host name (discovery reply, /unit/name, ELS device list)" },
            new[] { "mac", "00:05:A6:12:34:56", "MAC address of the first interface" },
            new[] { "ip", "127.0.0.1", "IP address of the first interface, as reported" },
            new[] { "mac-b", "00:00:00:00:00:00", "MAC address of the second interface" },
            new[] { "ip-b", "0.0.0.0", "IP address of the second interface (0.0.0.0: not connected)" },
            new[] { "access-mode", "2*1", "access mode of the discovery reply: <operational mode>*<authentication mode>" },
            new[] { "fw-access-mode", "full_control", "/avc/access mode: full_control, moderated or runtime" },
            new[] { "fw-current-mode", "full_control", "/avc/access current_mode: full_control or moderated" },
            new[] { "confirm-mode", "none", "confirmation code mode: none, fixed, random or els_pin" },
            new[] { "user-count", "0", "number of connected users" },
            new[] { "presentation-mode", "ALL", "presentation mode of the discovery reply: ALL, SPECIFIC or NONE" },
            new[] { "standby-mode", "disabled", "/standby_screen presentation_mode: disabled, continuous or temporary" },
            new[] { "mask-ip", "false", "whether the device asks clients to mask its IP address" },
            new[] { "els-host", "127.0.0.1", "ELS server named in /els/server" },
            new[] { "plus-display", "false", "/els/server client_properties plus_display (the app then shows its PIN page)" },
            new[] { "els-pin", "1234", "the code under which the ELS device list finds this device" },
            new[] { "user", "", "user name of the administrator (the app logs in under its role's name, so only the password is checked)" },
            new[] { "password", "", "password /api/login and the websocket check (none: any login is accepted); the discovery reply masks it" },
            new[] { "https-port", "443", "port of the https server on 127.0.0.1" },
        };

        /// <summary>
        /// Codes of the confirmation modes, in the order the app numbers them (none 0 ... els_pin 3).
        /// </summary>
        static readonly string[] ConfirmModes = { "none", "fixed", "random", "els_pin" };

        /// <summary>
        /// The app's PresentationMode numbers for the discovery reply.
        /// </summary>
        static readonly Dictionary<string, int> PresentationModes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "ALL", 3 }, { "SPECIFIC", 4 }, { "NONE", 5 },
        };

        readonly Dictionary<string, string> values;

        DeviceOptions(Dictionary<string, string> values)
        {
            this.values = values;
        }

        public string PartNumber => values["part-number"];
        public string Firmware => values["firmware"];
        public string HostName => values["host-name"];
        public string Mac => values["mac"];
        public string Ip => values["ip"];
        public string MacB => values["mac-b"];
        public string IpB => values["ip-b"];
        public string AccessMode => values["access-mode"];
        public string FwAccessMode => values["fw-access-mode"];
        public string FwCurrentMode => values["fw-current-mode"];
        public string ConfirmMode => values["confirm-mode"];
        public int ConfirmModeCode => Array.IndexOf(ConfirmModes, ConfirmMode);
        public int UserCount => int.Parse(values["user-count"], CultureInfo.InvariantCulture);
        public int PresentationModeCode => PresentationModes[values["presentation-mode"]];
        public string StandbyMode => values["standby-mode"];
        public bool MaskIp => bool.Parse(values["mask-ip"]);
        public string ElsHost => values["els-host"];
        public bool PlusDisplay => bool.Parse(values["plus-display"]);
        public string ElsPin => values["els-pin"];
        public string Password => values["password"];
        public int HttpsPort => int.Parse(values["https-port"], CultureInfo.InvariantCulture);

        /// <summary>
        /// True when /api/login and the websocket check credentials.
        /// </summary>
        public bool ChecksCredentials => Password.Length > 0;

        /// <summary>
        /// The six bytes of a MAC address written as hex pairs with ':' or '-'.
        /// </summary>
        public static byte[] MacBytes(string mac)
        {
            return mac.Split(':', '-').Select(b => byte.Parse(b, NumberStyles.HexNumber, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// Reads `--name value` pairs; throws ArgumentException with the reason for an unknown
        /// option, a missing or a bad value.
        /// </summary>
        public static DeviceOptions Parse(string[] args)
        {
            var values = Known.ToDictionary(k => k[0], k => k[1]);
            for (int i = 0; i < args.Length; i += 2)
            {
                var name = args[i].StartsWith("--", StringComparison.Ordinal) ? args[i].Substring(2) : null;
                if (name == null || !values.ContainsKey(name))
                {
                    throw new ArgumentException("unknown option " + args[i]);
                }
                if (i + 1 >= args.Length)
                {
                    throw new ArgumentException("no value for " + args[i]);
                }
                values[name] = args[i + 1];
            }
            var options = new DeviceOptions(values);
            if (MacBytes(options.Mac).Length != 6)
            {
                throw new ArgumentException("--mac needs six bytes");
            }
            if (options.ConfirmModeCode < 0)
            {
                throw new ArgumentException("--confirm-mode is one of " + string.Join(", ", ConfirmModes));
            }
            if (!PresentationModes.ContainsKey(values["presentation-mode"]))
            {
                throw new ArgumentException("--presentation-mode is one of " + string.Join(", ", PresentationModes.Keys));
            }
            // Reading the numbers and flags once makes a bad one fail here, with a FormatException.
            _ = options.UserCount + options.HttpsPort;
            _ = options.MaskIp && options.PlusDisplay;
            return options;
        }

        public static string Usage()
        {
            return "options (--name value):" + Environment.NewLine
                + string.Join(Environment.NewLine, Known.Select(k => $"  --{k[0],-18} {k[2]} (default: {(k[1].Length == 0 ? "none" : k[1])})"));
        }
    }
}
