/*
 * Contract for discovering devices. It provides events for found, unicast-found, updated and
 * timed-out devices, an observable device collection, start, stop, pause and resume controls, and
 * a settable unicast address list.
 */
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Data.Abstractions.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Sharelink.Data.Abstractions.Services
{
    public interface IDiscoveryService
    {
        event EventHandler<IDiscoveredEventArgs> Discovered;
        event EventHandler<IDiscoveredEventArgs> UnicastDiscovered;
        event EventHandler<IDiscoveredDevice> Updated;
        event EventHandler DiscoveryRequested;
        event EventHandler<IDiscoveredDevice> DeviceTimeout;

        void UpdateFilter(IEnumerable<string> filter);
        ObservableCollection<IDiscoveredDevice> DeviceCollection { get; }

        void Pause();
        void Resume();

        Task<bool> StartAsync();
        /// <summary>
        /// StopAsync returns void, so callers have nothing to await; StartAsync reports its result
        /// as a Task&lt;bool&gt;.
        /// </summary>
        void StopAsync();

        Task SetUnicastAddresses(IList<IUnicastAddress> addresses);
        IList<IUnicastAddress> GetUnicastAddresses();
    }
}
