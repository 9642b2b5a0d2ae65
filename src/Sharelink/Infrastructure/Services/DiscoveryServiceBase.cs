/*
 * Holds the state and event plumbing shared by discovery services: the UDP client, the part-number
 * filter and the MAC-keyed device dictionary that derived classes fill. Each public event stores
 * its handlers in a backing delegate field. The protected On methods invoke those fields with this
 * as the sender and ignore the sender argument passed to them. Derived classes supply start, stop,
 * pause and resume. The filter and unicast-address methods reach the socket only while one exists.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Lanterex.Communication.Udp.Portable;

using Sharelink.Data.Abstractions.Model;
using Sharelink.Plugin.Utility;
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Data.Abstractions.Services;

namespace Sharelink.Infrastructure.Services
{
    public abstract class DiscoveryServiceBase : IDiscoveryService
    {
        #region Fields
        /// <summary>
        /// These backing delegates receive the handlers of the events below and are raised through
        /// the matching On methods.
        /// </summary>
        protected EventHandler<IDiscoveredEventArgs> _discovered = null;
        protected EventHandler<IDiscoveredEventArgs> _unicastDiscovered = null;
        private EventHandler<IDiscoveredDevice> _updated = null;
        protected EventHandler _discoveryRequested = null;
        protected EventHandler<IDiscoveredDevice> _deviceTimeout = null;

        protected string BroadcastAddress;
        private static Object s_lock = new Object();
        #endregion// Fields

        #region Methods
        public abstract Task<bool> StartAsync();
        public abstract void StopAsync();

        public abstract void Pause();
        public abstract void Resume();
        #endregion // Methods

        #region Events
        public event EventHandler<IDiscoveredEventArgs> Discovered
        {
            add { _discovered += value; }
            remove { _discovered -= value; }
        }
        public event EventHandler<IDiscoveredEventArgs> UnicastDiscovered
        {
            add { _unicastDiscovered += value; }
            remove { _unicastDiscovered -= value; }
        }
        public event EventHandler<IDiscoveredDevice> Updated
        {
            add { _updated += value; }
            remove { _updated -= value; }
        }
        public event EventHandler DiscoveryRequested
        {
            add { _discoveryRequested += value; }
            remove { _discoveryRequested -= value; }
        }

        public event EventHandler<IDiscoveredDevice> DeviceTimeout
        {
            add { _deviceTimeout += value; }
            remove { _deviceTimeout -= value; }
        }
        #endregion // Events


        #region Properties
        /// <summary>
        /// Each read builds a fresh snapshot of the current devices. Changing the returned
        /// collection does not affect DeviceResponses, and devices discovered later do not appear
        /// in it.
        /// </summary>
        public ObservableCollection<IDiscoveredDevice> DeviceCollection
        {
            get
            {
                return new ObservableCollection<IDiscoveredDevice>(DeviceResponses.Values);
            }
        }

        /// <summary>
        /// Set through UpdateFilter and copied onto each new socket when a derived class creates
        /// one.
        /// </summary>
        protected IEnumerable<string> PartNumberFilter { get; set; }

        protected IUdpClient Socket { get; set; } = null;

        /// <summary>
        /// The list of device responses discovered by the discovery service
        /// </summary>
        protected Dictionary<string, IDiscoveredDevice> DeviceResponses = new Dictionary<string, IDiscoveredDevice>();
        #endregion // Properties

        #region Methods
        protected DiscoveryServiceBase() { }

        /// <summary>
        /// The filter is stored even while there is no socket, so a socket created later receives
        /// it.
        /// </summary>
        public void UpdateFilter(IEnumerable<string> filter)
        {
            PartNumberFilter = filter;
            if (Socket != null) { Socket.PartNumberFilter = filter; }
        }

        /// <summary>
        /// Does nothing while the socket is null; the addresses are not kept anywhere for a later
        /// socket.
        /// </summary>
        public async Task SetUnicastAddresses(IList<IUnicastAddress> addresses)
        {
            if (Socket != null) { await Socket.SetUnicastAddresses(addresses); }
        }

        public IList<IUnicastAddress> GetUnicastAddresses()
        {
            // Returns an empty list when the socket is null, for example after a stop.
            return Socket?.GetUnicastAddresses() ?? new List<IUnicastAddress>();
        }

        /// <summary>
        /// Raises the event with this as the sender, whatever sender is passed in; the other On
        /// methods below do the same.
        /// </summary>
        protected virtual void OnDiscovered(object sender, IDiscoveredEventArgs e)
        {
            _discovered?.Invoke(this, e);
        }

        protected virtual void OnUnicastDiscovered(object sender, IDiscoveredEventArgs e)
        {
            _unicastDiscovered?.Invoke(this, e);
        }

        protected virtual void OnUpdated(object sender, IDiscoveredDevice e)
        {
            _updated?.Invoke(this, e);
        }

        protected virtual void OnDiscoveryRequested(object sender, EventArgs e)
        {
            _discoveryRequested?.Invoke(this, e);
        }

        protected virtual void OnDeviceTimeout(object sender, IDiscoveredDevice e)
        {
            _deviceTimeout?.Invoke(this, e);
        }
        #endregion // Methodss
    }
}
