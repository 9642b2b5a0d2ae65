// Stand-in for rda.SocketsForPCL (Sockets.Plugin.Abstractions): the types the app calls.
using System;
using System.Threading.Tasks;

namespace Sockets.Plugin.Abstractions
{
    /// <summary>
    /// A network interface of this machine.
    /// </summary>
    public interface ICommsInterface
    {
        string Name { get; }
        string IpAddress { get; }
        string BroadcastAddress { get; }
        bool IsUsable { get; }
        bool IsLoopback { get; }
    }

    /// <summary>
    /// A UDP socket that listens on a port and sends from it.
    /// </summary>
    public interface IUdpSocketReceiver : IDisposable
    {
        event EventHandler<UdpSocketMessageReceivedEventArgs> MessageReceived;

        Task StartListeningAsync(int port = 0, ICommsInterface listenOn = null);

        Task StopListeningAsync();

        Task SendToAsync(byte[] data, string address, int port);

        Task SendToAsync(byte[] data, int length, string address, int port);
    }

    public class UdpSocketMessageReceivedEventArgs : EventArgs
    {
        public UdpSocketMessageReceivedEventArgs(string remoteAddress, string remotePort, byte[] byteData)
        {
            RemoteAddress = remoteAddress;
            RemotePort = remotePort;
            ByteData = byteData;
        }

        public string RemoteAddress { get; }
        public string RemotePort { get; }
        public byte[] ByteData { get; }
    }

    /// <summary>
    /// A socket error, wrapping the platform's exception.
    /// </summary>
    public class SocketException : Exception
    {
        public SocketException(Exception innerException) : base(innerException.Message, innerException)
        {
        }
    }
}
