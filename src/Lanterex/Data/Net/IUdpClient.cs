using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanterex.Platform;

namespace Lanterex.Data.Net
{
    /// <summary>
    /// General UDP Client class for any application specifc UDP data.
    /// </summary>
    public interface IUdpClient : IDisposable
    {
        /// <summary>
        /// Connects to a udp stream.
        /// </summary>
        Task<bool> Connect();
        /// <summary>
        /// Disposes the udp stream.
        /// </summary>
        void Disconnect();
        /// <summary>
        /// Raised when a packet is received.
        /// </summary>
        event EventHandler<IUdpMessageEventArgs> UdpMessageReceived;
        /// <summary>
        /// Raised when a request to search the network is made.
        /// </summary>
        event EventHandler BroadcastRequestSent;
        /// <summary>
        /// Gets whether this client is broadcasting.
        /// </summary>
        bool IsBroadcasting { get; }
        /// <summary>
        /// Gets the UDP port we broadcast on.
        /// </summary>
        int BroadcastPort { get; }
        /// <summary>
        /// Gets the UDP port we receive commands from.
        /// </summary>
        int ReceivePort { get; }
        /// <summary>
        /// Gets a log for this class.
        /// </summary>
        Lanterex.Platform.ILog Log { get; }
        /// <summary>
        /// Sets the interval in milliseconds to wait before recasting UDP discovery packets
        /// </summary>
        void SetBroadcastInterval(long interval);
        /// <summary>
        /// Assigns a list of known physical addresses to receive discovery packets.
        /// </summary>
        Task SetUnicastAddresses(IList<IUnicastAddress> macAddresses);
        /// <summary>
        /// Returns the list of MAC Address being used for unicast devices.
        /// </summary>
        IList<IUnicastAddress> GetUnicastAddresses();
    }
}
