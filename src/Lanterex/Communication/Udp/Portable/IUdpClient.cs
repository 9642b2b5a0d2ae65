/*
 * Declares a disposable UDP client that connects asynchronously and can be paused, resumed or
 * disconnected. It broadcasts at a settable interval, uses separate broadcast and receive ports,
 * and raises events for each received message and sent broadcast request. Part-number and
 * unicast-address lists filter what it works with.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Sharelink.Data.Abstractions.Services;

namespace Lanterex.Communication.Udp.Portable
{
    public interface IUdpClient : IDisposable
    {
        event EventHandler<IUdpMessageEventArgs> UdpMessageReceived;
        event EventHandler BroadcastRequestSent;

        void Pause();
        void Resume();
        Task<bool> Connect();
        void Disconnect();

        bool IsBroadcasting { get; }

        int BroadcastPort { get; }

        int ReceivePort { get; }

        void SetBroadcastInterval(long interval);

        IEnumerable<string> PartNumberFilter { get; set; }

        Task SetUnicastAddresses(IList<IUnicastAddress> macAddresses);

        IList<IUnicastAddress> GetUnicastAddresses();
    }
}
