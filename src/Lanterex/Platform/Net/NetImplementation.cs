using System.Net;
using System.Net.Sockets;
using Lanterex.Platform.Abstractions;

namespace Lanterex.Platform.Net
{
    /// <summary>
    /// Network lookups of the platform layer. IDns and INic hold no members yet, so this object
    /// serves as both.
    /// </summary>
    public class NetImplementation : INet, IDns, INic
    {
        private readonly IIP ip = new Sharelink.Plugin.Utility.IP();

        public IDns Dns => this;

        public IIP IP => ip;

        public INic Nic => this;

        /// <summary>
        /// True when a TCP listener can bind the port on every local address right now.
        /// </summary>
        public bool IsPortAvailable(int port2Verify)
        {
            var listener = new TcpListener(IPAddress.Any, port2Verify);
            try
            {
                listener.Start();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
