// Stands in for the meeting-room presentation device: its UDP discovery answer on port 1231.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Device
{
    /// <summary>
    /// Answers the app's discovery request (the "UDPC" header: "UDPC", four 0xFF bytes and thirteen
    /// spaces, then the query commands, ESC "BC" CR first) to the sender's address and port.
    /// </summary>
    public class DiscoveryResponder
    {
        public const int Port = 1231;

        static readonly byte[] Header = new byte[] { 0x55, 0x44, 0x50, 0x43, 0xFF, 0xFF, 0xFF, 0xFF }
            .Concat(Enumerable.Repeat((byte)0x20, 13)).ToArray();

        static readonly byte[] BroadcastCommand = { 0x1B, 0x42, 0x43, 0x0D };

        readonly DeviceOptions options;

        public DiscoveryResponder(DeviceOptions options)
        {
            this.options = options;
        }

        /// <summary>
        /// The reply: part number, firmware and host name, each ended by NUL; the six bytes of the
        /// MAC address; then the answers to the queries in the order the request asks them, one a
        /// line (CR LF between them). A query this device doesn't know gets an empty line.
        /// </summary>
        public byte[] Reply(byte[] request)
        {
            var reply = new List<byte>();
            reply.AddRange(Encoding.UTF8.GetBytes(options.PartNumber + "\0" + options.Firmware + "\0" + options.HostName + "\0"));
            reply.AddRange(DeviceOptions.MacBytes(options.Mac));
            var answers = Queries(request).Select(query => Answer(query) ?? string.Empty);
            reply.AddRange(Encoding.UTF8.GetBytes(string.Join("\r\n", answers)));
            return reply.ToArray();
        }

        /// <summary>
        /// The queries after the broadcast command: each is ESC, its letters, then CR.
        /// </summary>
        static IEnumerable<string> Queries(byte[] request)
        {
            var commands = Encoding.ASCII.GetString(request, Header.Length + BroadcastCommand.Length, request.Length - Header.Length - BroadcastCommand.Length);
            return commands.Split('\r', StringSplitOptions.RemoveEmptyEntries).Select(command => command.TrimStart('\x1B'));
        }

        /// <summary>
        /// The answer to one query, from the options; the admin password is masked, one '*' a
        /// character.
        /// </summary>
        string Answer(string query)
        {
            switch (query)
            {
                case "MPINC": return options.ConfirmModeCode.ToString(CultureInfo.InvariantCulture);
                case "MSHAR": return options.AccessMode;
                case "CA": return new string('*', options.Password.Length);
                case "1CH": return options.Mac;
                case "2CH": return options.MacB;
                case "1CiSG": return options.Ip;
                case "2CiSG": return options.IpB;
                case "KSHAR": return options.UserCount.ToString(CultureInfo.InvariantCulture);
                case "PSHAR": return options.PresentationModeCode.ToString(CultureInfo.InvariantCulture);
                case "IAPPC": return options.MaskIp ? "1" : "0";
                default: return null;
            }
        }

        static bool IsDiscoveryRequest(byte[] packet)
        {
            return packet.Length >= Header.Length + BroadcastCommand.Length
                && packet.Take(Header.Length).SequenceEqual(Header)
                && packet.Skip(Header.Length).Take(BroadcastCommand.Length).SequenceEqual(BroadcastCommand);
        }

        /// <summary>
        /// Listens on 127.0.0.1:1231 until cancelled, printing one line per packet.
        /// </summary>
        public async Task RunAsync(CancellationToken cancel)
        {
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, Port)))
            {
                while (!cancel.IsCancellationRequested)
                {
                    UdpReceiveResult packet;
                    try
                    {
                        packet = await udp.ReceiveAsync(cancel);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                    catch (SocketException e)
                    {
                        // Some systems report an earlier reply's "port unreachable" here; keep listening.
                        Console.WriteLine($"udp receive error: {e.Message}");
                        continue;
                    }
                    if (!IsDiscoveryRequest(packet.Buffer))
                    {
                        Console.WriteLine($"udp {packet.RemoteEndPoint}: {packet.Buffer.Length} bytes, not a discovery request, ignored");
                        continue;
                    }
                    var reply = Reply(packet.Buffer);
                    await udp.SendAsync(reply, packet.RemoteEndPoint, cancel);
                    Console.WriteLine($"udp {packet.RemoteEndPoint}: discovery request, answered with {reply.Length} bytes");
                }
            }
        }
    }
}
