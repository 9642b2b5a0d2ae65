/*
 * UDP contract: start listening on a port and a chosen comms interface, receive datagrams through
 * MessageReceived, send data to an address and port, then stop listening and dispose.
 */
namespace Lanterex.Platform.Net
{
    using System;
    using System.Threading.Tasks;
    using Sockets.Plugin.Abstractions;

    public interface IUdpSocketReceiver : IDisposable
    {
        event EventHandler<UdpSocketMessageReceivedEventArgs> MessageReceived;

        Task StartListeningAsync(int port, ICommsInterface listenOn);

        Task StopListeningAsync();

        Task SendToAsync(byte[] data, string address, int port);

        Task SendToAsync(byte[] data, int length, string address, int port);
    }
}
