/*
 * Builds the UDP discovery broadcast payload: a fixed 21-byte header followed by the bytes of
 * every enabled command in a name-to-command table that is created lazily. Each command is an
 * ASCII code that starts with ESC and ends with CR, spelled from the byte constants below. Each
 * property returns a fresh array, so no caller can change the table's data. GetBroadCast joins the
 * header and the commands into one datagram, and PrintBroadCast lays out any byte array as a hex
 * dump with sixteen bytes per row.
 */
using System.Text;
using System.Collections.Generic;
using Lanterex.Communication.Udp.Portable.Sisc;

namespace Lanterex.Communication.Udp.Portable.Sisc
{
    /// <summary>
    /// Pairs a command name with the bytes sent for it; GetBroadCast writes an entry into the
    /// broadcast only when its IsEnabled is true.
    /// </summary>
    internal struct UDPCommand
    {
        bool _isEnabled;
        string _name;
        byte[] _data;
        public UDPCommand(string name, byte[] data, bool enabled)
        {
            _name = name;
            _data = data;
            _isEnabled = enabled;

        }

        public string Name { get { return _name; } }
        public bool IsEnabled { get { return _isEnabled; } }
        public byte[] Data { get { return _data; } }

        /// <summary>
        /// Key strings for the Commands table; ModelName, Telnet, Gateway, Subnet, DHCP, DNS and
        /// FullFirmwareVersion have no entry in that table.
        /// </summary>
        public static class Names
        {
            public const string Broadcast = "Broadcast";
            public const string ModelName = "ModelName";
            public const string Telnet = "Telnet";
            public const string Gateway = "Gateway";
            public const string Subnet = "Subnet";
            public const string DHCP = "DHCP";
            public const string DNS = "DNS";
            public const string Password = "Password";
            public const string ConnectionCount = "ConnectionCount";
            public const string ConfirmMode = "ConfirmMode";
            public const string AccessMode = "AccessMode";
            public const string MAC_A = "MAC_A";
            public const string MAC_B = "MAC_B";
            public const string IP_A = "IP_A";
            public const string IP_B = "IP_B";
            public const string FullFirmwareVersion = "FullFirmwareVersion";
            public const string PresentationMode = "PresentationMode";
            public const string PasswordMask = "PasswordMask";
        }
    }


    public struct BroadcastMessage
    {
        /// <summary>
        /// Backing field for Commands; it stays null until that property is first read.
        /// </summary>
        static Dictionary<string, UDPCommand> commands;

        #region HEX CMD
        /// <summary>
        /// ASCII byte values that the command sequences are spelled from.
        /// </summary>
        const byte ESC = 0x1B;
        const byte CR = 0x0D;
        const byte SP = 0x20;
        const byte FF = 0xFF;
        const byte LF = 0x1B;

        const byte Asterisk = 0x2A;
        const byte Zero = 0x30;
        const byte One = 0x31;
        const byte Two = 0x32;
        const byte Three = 0x33;
        const byte Four = 0x34;
        const byte Five = 0x35;
        const byte Six = 0x36;
        const byte Seven = 0x37;
        const byte Eight = 0x38;
        const byte Nine = 0x39;


        const byte A = 0x41;
        const byte B = 0x42;
        const byte C = 0x43;
        const byte D = 0x44;
        const byte E = 0x45;
        const byte F = 0x46;
        const byte G = 0x47;
        const byte H = 0x48;
        const byte I = 0x49;
        /// <summary>
        /// Lowercase i (0x69) is a separate byte from I (0x49); only the IP_A and IP_B codes use
        /// it.
        /// </summary>
        const byte i = 0x69;
        const byte J = 0x4A;
        const byte K = 0x4B;
        const byte L = 0x4C;
        const byte M = 0x4D;
        const byte N = 0x4E;
        const byte O = 0x4F;
        const byte P = 0x50;
        const byte Q = 0x51;
        const byte R = 0x52;
        const byte S = 0x53;
        const byte T = 0x54;
        const byte U = 0x55;
        const byte V = 0x56;
        const byte W = 0x57;
        const byte X = 0x58;
        const byte Y = 0x59;
        const byte Z = 0x5A;
        #endregion

        /// <summary>
        /// Creates the table on first access and returns the same instance after that; every entry
        /// is created enabled, so all eleven command sequences go into the broadcast.
        /// </summary>
        internal static Dictionary<string, UDPCommand> Commands
        {
            get
            {
                if (commands == null)
                {
                    commands = new Dictionary<string, UDPCommand>()
                    {
                        {UDPCommand.Names.Broadcast,new UDPCommand(UDPCommand.Names.Broadcast,BroadcastCommand,true)},
                        {UDPCommand.Names.ConfirmMode,new UDPCommand(UDPCommand.Names.ConfirmMode,ConfirmModeCommand,true)},
                        {UDPCommand.Names.AccessMode,new UDPCommand(UDPCommand.Names.AccessMode,AccessModeCommand,true)},
                        {UDPCommand.Names.Password,new UDPCommand(UDPCommand.Names.Password,PasswordCommand,true)},
                        {UDPCommand.Names.MAC_A,new UDPCommand(UDPCommand.Names.MAC_A,MAC_A,true)},
                        {UDPCommand.Names.MAC_B,new UDPCommand(UDPCommand.Names.MAC_B,MAC_B,true)},
                        {UDPCommand.Names.IP_A,new UDPCommand(UDPCommand.Names.IP_A,IP_A,true)},
                        {UDPCommand.Names.IP_B,new UDPCommand(UDPCommand.Names.IP_B,IP_B,true)},
                        {UDPCommand.Names.ConnectionCount,new UDPCommand(UDPCommand.Names.ConnectionCount,ConnectionCountCommand,true)},
                        {UDPCommand.Names.PresentationMode,new UDPCommand(UDPCommand.Names.PresentationMode,PresentationModeCommand,true)},
                        {UDPCommand.Names.PasswordMask,new UDPCommand(UDPCommand.Names.PasswordMask,PasswordMaskCommand,true)}
                    };
                }
                return commands;
            }
        }

        /// <summary>
        /// 21 bytes: the letters U, D, P, C, then four 0xFF bytes, then thirteen spaces.
        /// </summary>
        static byte[] UDPC_HEADER { get { return new byte[] { U, D, P, C, FF, FF, FF, FF, SP, SP, SP, SP, SP, SP, SP, SP, SP, SP, SP, SP, SP }; } }
        static byte[] BroadcastCommand { get { return new byte[] { ESC, B, C, CR }; } }

        /// <summary>
        /// MAC_A and MAC_B differ only in the digit after ESC (One or Two); IP_A and IP_B follow
        /// the same pattern.
        /// </summary>
        static byte[] MAC_A { get { return new byte[] { ESC, One, C, H, CR }; } }
        static byte[] MAC_B { get { return new byte[] { ESC, Two, C, H, CR }; } }

        static byte[] IP_A { get { return new byte[] { ESC, One, C, i, S, G, CR }; } }
        static byte[] IP_B { get { return new byte[] { ESC, Two, C, i, S, G, CR }; } }

        static byte[] PasswordCommand { get { return new byte[] { ESC, C, A, CR }; } }

        static byte[] FullFirmwareVersionCommand { get { return new byte[] { Two, Zero, Q }; } }
        static byte[] ConnectionCountCommand { get { return new byte[] { ESC, K, S, H, A, R, CR }; } }
        static byte[] ConfirmModeCommand { get { return new byte[] { ESC, M, P, I, N, C, CR }; } }
        static byte[] AccessModeCommand { get { return new byte[] { ESC, M, S, H, A, R, CR }; } }
        static byte[] PresentationModeCommand { get { return new byte[] { ESC, P, S, H, A, R, CR }; } }
        public static byte[] PasswordMaskCommand { get { return new byte[] { ESC, I, A, P, P, C, CR }; } }

        /// <summary>
        /// Starts with a fresh copy of the header and appends each enabled command's Data in the
        /// dictionary's enumeration order. With all eleven entries enabled, the result is 21 header
        /// bytes plus 67 command bytes, 88 in total. Disabling an entry removes exactly its bytes.
        /// No separator is placed between commands; each sequence's own ESC and CR mark its bounds.
        /// </summary>
        public byte[] GetBroadCast()
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(UDPC_HEADER);

            foreach (var command in Commands.Values)
            {
                if (command.IsEnabled)
                {
                    buffer.AddRange(command.Data);
                }
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Reads the array back in 16-byte chunks and writes each byte into the StringBuilder as
        /// two uppercase hex digits followed by a space.
        /// </summary>
        public void PrintBroadCast(byte[] values)
        {
            System.Text.StringBuilder sb = new StringBuilder();
            using (var inputStream = new System.IO.MemoryStream(values))
            {
                // The chunk size sets the row width, and the newline check below compares against
                // readBuffer.Length, so the two stay in step.
                byte[] readBuffer = new byte[16];
                int _Length = 0;

                while ((_Length = inputStream.Read(readBuffer, 0, readBuffer.Length)) > 0)
                {
                    // Here i is a loop counter local to this method that hides the byte constant
                    // i. It restarts at 0 for each chunk, so the positions tested below are
                    // positions within the current row.
                    for (int i = 0; i <= _Length - 1; i++)
                    {
                        // {0:X} adds no leading zero, so 0x0D comes out as "D" and is padded to
                        // "0D" below.
                        string convertToHex = string.Format("{0:X}", readBuffer[i]);

                        if (convertToHex.Length == 1)
                        {
                            convertToHex = convertToHex.Insert(0, "0");
                        }

                        sb.Append(convertToHex);
                        sb.Append(" ");

                        // After the eighth byte of a row, three extra spaces split the row into
                        // two groups of eight.
                        if (i == 7)
                        {
                            sb.Append("   ");
                        }
                        // Only a full 16-byte row ends in a newline; a shorter final chunk, such
                        // as the last 8 of 88 bytes, ends without one.
                        if (i == readBuffer.Length - 1)
                        {
                            // last newline,allow for remainder
                            sb.Append("\r\n");
                        }
                    }
                }
            }
        }
    }

}
