// Stand-in for rda.SocketsForPCL (Sockets.Plugin.UdpSocketReceiver): real UDP over System.Net.Sockets.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Sockets.Plugin.Abstractions;

namespace Sockets.Plugin
{
    public class UdpSocketReceiver : IUdpSocketReceiver
    {
        private UdpClient client;

        public event EventHandler<UdpSocketMessageReceivedEventArgs> MessageReceived;

        public Task StartListeningAsync(int port = 0, ICommsInterface listenOn = null)
        {
            if (client != null)
                throw new InvalidOperationException("Already listening");
            var address = listenOn == null ? IPAddress.Any : IPAddress.Parse(listenOn.IpAddress);
            var socket = new UdpClient(AddressFamily.InterNetwork) { EnableBroadcast = true };
            socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            socket.Client.Bind(new IPEndPoint(address, port));
            client = socket;
            _ = Task.Run(() => ReceiveLoop(socket));
            return Task.CompletedTask;
        }

        private async Task ReceiveLoop(UdpClient socket)
        {
            while (client == socket)
            {
                UdpReceiveResult result;
                try
                {
                    result = await socket.ReceiveAsync();
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (System.Net.Sockets.SocketException)
                {
                    if (client != socket)
                        return;
                    continue;
                }
                MessageReceived?.Invoke(this, new UdpSocketMessageReceivedEventArgs(
                    result.RemoteEndPoint.Address.ToString(), result.RemoteEndPoint.Port.ToString(), result.Buffer));
            }
        }

        public Task StopListeningAsync()
        {
            var socket = client;
            client = null;
            socket?.Dispose();
            return Task.CompletedTask;
        }

        public Task SendToAsync(byte[] data, string address, int port) => SendToAsync(data, data.Length, address, port);

        public async Task SendToAsync(byte[] data, int length, string address, int port)
        {
            var socket = client ?? throw new InvalidOperationException("Not listening");
            await socket.SendAsync(data, length, address, port);
        }

        public void Dispose() => StopListeningAsync();
    }
}
