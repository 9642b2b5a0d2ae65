using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Lanterex.Data.Models;
using Lanterex.Data.Net;
using Lanterex.Platform;

namespace Lanterex.Data.Services
{
    /// <summary>
    /// Cross platform discovery service for all apps.
    /// </summary>
    public interface IDiscoveryService
    {
        /// <summary>
        /// Raised when a device is discovered.  This is always m-casted.
        /// </summary>
        event EventHandler<IDiscoveredEventArgs> Discovered;
        /// <summary>
        /// Raised when a device is discovered.  This is only raised if none multicast is available due to the host network router configuration.
        /// </summary>
        event EventHandler<IDiscoveredEventArgs> UnicastDiscovered;
        /// <summary>
        /// Raised when a device updates its account credentials (Password, access code, connection count, model name, etc).  This value for a device MAY NOT change from one packet to the next.
        /// </summary>
        event EventHandler<IDiscoveredDevice> Updated;
        /// <summary>
        /// Raised before a broadcast is sent.  This may be sent by the implementation caller or internally on each tick of the given connectionSendDelay interval.
        /// </summary>
        event EventHandler DiscoveryRequested;

        /// <summary>
        /// Raised when a device is disoverved previous, but no packets are received.
        /// </summary>
        event EventHandler<IDiscoveredDevice> DeviceTimeout;
        /// <summary>
        /// Pauses the delay loop and send interval.
        /// </summary>
        void Pause();
        /// <summary>
        /// Resumes the the delay loop and send interval.
        /// </summary>
        void Resume();
        /// <summary>
        /// The collection of discovered devices.
        /// </summary>
        ObservableCollection<IDiscoveredDevice> DeviceCollection { get; }
        /// <summary>
        /// Starts the discovery service.  Listens and sends packets.
        /// </summary>
        Task<bool> StartAsync();
        /// <summary>
        /// Stops the discovery service.  Internal removes all event listeners in addition to the udp client.
        /// </summary>
        void StopAsync();
        /// <summary>
        /// Sets the list of known physical address to listen for packets from.
        /// </summary>
        Task SetUnicastAddresses(IList<IUnicastAddress> addresses);
        /// <summary>
        /// Returns a list of known physical address to listen for packets from for unicast devices.
        /// </summary>
        IList<IUnicastAddress> GetUnicastAddresses();

        /// <summary>
        /// Log for the discovery service.
        /// </summary>
        ILog Log { get; }
    }

    /// <summary>
    /// Cross platform event args for host discovery events (Hardware Lookup Patterns).
    /// </summary>
    public interface IDiscoveredEventArgs
    {
        /// <summary>
        /// Normalized data model for the discovery service.  This is cross platform object.
        /// </summary>
        IDiscoveredDevice Model { get; }
    }
}
