// Stand-in for rda.SocketsForPCL (Sockets.Plugin.CommsInterface): this machine's IPv4 interfaces
// from System.Net.NetworkInformation, with their broadcast addresses.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Sockets.Plugin.Abstractions;

namespace Sockets.Plugin
{
    public class CommsInterface : ICommsInterface
    {
        public string Name { get; private set; }
        public string IpAddress { get; private set; }
        public string BroadcastAddress { get; private set; }
        public bool IsUsable { get; private set; }
        public bool IsLoopback { get; private set; }

        public static Task<List<CommsInterface>> GetAllInterfacesAsync()
        {
            var interfaces = new List<CommsInterface>();
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (var unicast in nic.GetIPProperties().UnicastAddresses.Where(u => u.Address.AddressFamily == AddressFamily.InterNetwork))
                {
                    interfaces.Add(new CommsInterface
                    {
                        Name = nic.Name,
                        IpAddress = unicast.Address.ToString(),
                        BroadcastAddress = Broadcast(unicast.Address, unicast.IPv4Mask),
                        IsUsable = nic.OperationalStatus == OperationalStatus.Up,
                        IsLoopback = nic.NetworkInterfaceType == NetworkInterfaceType.Loopback
                    });
                }
            }
            return Task.FromResult(interfaces);
        }

        private static string Broadcast(IPAddress address, IPAddress mask)
        {
            if (mask == null)
                return null;
            var bytes = address.GetAddressBytes();
            var maskBytes = mask.GetAddressBytes();
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = (byte)(bytes[i] | ~maskBytes[i]);
            return new IPAddress(bytes).ToString();
        }
    }
}
