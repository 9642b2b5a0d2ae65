/*
 * Discovers devices over UDP through a socket made by Factory.Client. It turns each received
 * response into a string dictionary and keeps one discovered-device object per MAC address in
 * DeviceResponses. The first response from a MAC creates and registers a device, then raises
 * Discovered or UnicastDiscovered. Later responses from that MAC update the existing device and
 * raise Updated. Each device runs its own timer; when it fires, the device is removed and
 * DeviceTimeout is raised. Start, stop, pause and resume drive both the socket and those timers,
 * and stopping disposes the socket so the next start builds a new one.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using Lanterex.Communication.Udp.Portable;

using Lanterex.Communication.Udp;

using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Services
{
    public class DiscoveryService : DiscoveryServiceBase
    {
        #region Constructor
        public DiscoveryService() : base()
        {
            // Builds the socket right away, so Socket is non-null from construction until
            // StopAsync tears it down.
            Initialize();
        }
        #endregion //Constructor

        #region Methods
        public override async Task<bool> StartAsync()
        {
            // After StopAsync the socket is null, so starting again recreates it with the current
            // part-number filter and both event handlers attached.
            if (Socket == null) { Initialize(); }
            CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, "STARTING THE DISCOVERY SERVICE");
            // Device timers restart even when the socket is already broadcasting, so devices kept
            // from before a stop or pause begin counting down again.
            RestartDeviceTimers();
            // An already-broadcasting socket returns true without connecting a second time;
            // otherwise the result of Connect is returned.
            if (Socket.IsBroadcasting) { return true; }
            else { return await Socket.Connect(); }
        }
        /// <summary>
        /// Starts the timer of each stored device, skipping null entries.
        /// </summary>
        private void RestartDeviceTimers()
        {
            if (DeviceResponses == null) { return; }
            CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, "RESTARTING DEVICE TIMERS");
            foreach (var kvp in DeviceResponses)
            {
                if (kvp.Value == null) { continue; }
                var device = kvp.Value;
                if (device == null) { continue; }
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, $"STARTING THE TIMER FOR DEVICE {device.ToString()}");
                device.StartTimer();
            }
        }

        /// <summary>
        /// Stops each stored device's timer without removing the device, so nothing times out while
        /// discovery is stopped or paused.
        /// </summary>
        private void PauseDeviceTimers()
        {
            if (DeviceResponses == null) { return; }
            CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, "PAUSING DEVICE TIMERS");
            foreach (var kvp in DeviceResponses)
            {
                if (kvp.Value == null) { continue; }
                var device = kvp.Value;
                if (device == null) { continue; }
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, $"STOPPING THE TIMER FOR DEVICE {device.ToString()}");
                device.StopTimer();
            }
        }

        /// <summary>
        /// Runs synchronously despite its name. Teardown exceptions are swallowed, and the finally
        /// block pauses device timers even if UnInitialize throws.
        /// </summary>
        public override void StopAsync()
        {
            try
            {
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, "Stopping Discovery Service!");
                UnInitialize();                
            }
            catch (Exception)
            {
            }
            finally
            {
                try { PauseDeviceTimers(); }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Timers are paused before the socket; any exception from the timers is swallowed so the
        /// socket still gets paused.
        /// </summary>
        public override void Pause()
        {
            try
            {
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, "About to pause the Broadcast Thread and Devices' timers!");
                PauseDeviceTimers();
            }
            catch (Exception)
            {
            }
            Socket?.Pause();
        }

        /// <summary>
        /// Runs in the reverse order of Pause: the socket resumes first, then the device timers
        /// restart.
        /// </summary>
        public override void Resume()
        {
            Socket?.Resume();
            try
            {
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, "About to resume the Broadcast Thread and restart the Devices' timer!");
                RestartDeviceTimers();
            }
            catch (Exception)
            {

            }
        }

        #endregion// Methods

        #region Helper methods
        /// <summary>
        /// Tears down any existing socket first, then creates a SisC-protocol client, applies the
        /// stored filter and subscribes both handlers.
        /// </summary>
        private void Initialize()
        {
            if (Socket != null) { UnInitialize(); }
            Socket = Factory.Client.Create(MessageProtocolType.SisC);
            Socket.PartNumberFilter = PartNumberFilter;
            Socket.UdpMessageReceived += OnMessageReceived;
            Socket.BroadcastRequestSent += OnBroadcastRequestSent;
        }

        /// <summary>
        /// Detaches the message handler, then disconnects and disposes the socket. The finally
        /// block clears Socket even if one of these steps throws, which lets StartAsync rebuild it
        /// later.
        /// </summary>
        private void UnInitialize()
        {
            if (Socket != null)
            {
                try
                {
                    Socket.UdpMessageReceived -= OnMessageReceived;
                    Socket.Disconnect();
                    Socket.Dispose();
                    Socket = null;
                }
                catch { }
                finally
                {
                    Socket = null;
                }
            }
        }

        /// <summary>
        /// Relays the socket's broadcast notice as this service's DiscoveryRequested event.
        /// </summary>
        private void OnBroadcastRequestSent(object sender, EventArgs e)
        {
            OnDiscoveryRequested(this, e);
        }

        private void OnMessageReceived(object sender, IUdpMessageEventArgs e)
        {
            // The response's MAC address chooses the branch: an unknown MAC creates and registers
            // a new device, and a known MAC refreshes the stored one.
            IDiscoveredDevice device = null;

            UdpResponse udpReponse = e.Response;
            IDictionary<string, string> message = ToMessageDictionary(e);

            if (!DeviceResponses.ContainsKey(e.Response.MacAddress))
            {
                device = CrossUtility.Current.CreateDiscoveredDevice(message);
                device.IsUnicast = udpReponse.IsUnicast;
                // Removing before adding leaves exactly one timeout subscription on the device.
                device.DeviceTimeout -= Device_Timeout;
                device.DeviceTimeout += Device_Timeout;

                try
                {
                    lock (DeviceResponses)
                    {
                        // If Add throws, for example on a key that is already present, the
                        // exception is swallowed and the device is still announced below.
                        DeviceResponses.Add(udpReponse.MacAddress, device);
                    }
                }
                catch (IndexOutOfRangeException ioobe)
                {
                }
                catch (Exception exc)
                {
                }

                var args = new DiscoveredEventArgs(device);
                // The full dictionary, MAC fields included, is applied before the event is raised,
                // so handlers see a populated device.
                device.Update(message);
                // Unicast responses raise UnicastDiscovered; broadcast responses raise Discovered.
                if (udpReponse.IsUnicast) { OnUnicastDiscovered(this, args); }
                else { OnDiscovered(this, args); }                
            }
            else
            {
                try
                {
                    lock (DeviceResponses)
                    {
                        // The lookup and the unicast flag change take the same lock that
                        // Device_Timeout uses for removal.
                        device = DeviceResponses[e.Response.MacAddress];
                        device.IsUnicast = udpReponse.IsUnicast;
                    }
                }
                catch (IndexOutOfRangeException ioobe)
                {
                }
                catch (Exception exc)
                {
                }

                // If the lookup threw, for example because the device timed out after the
                // ContainsKey check, device stays null and the response is dropped.
                if(device == null) { return; }
                // Updates pass the dictionary without the three MAC entries.
                device.Update(ToMessageDictionary(e, false));
                OnUpdated(this, device);
                // A known device always raises Updated, and also raises UnicastDiscovered when the
                // response came by unicast; Discovered is not raised again.
                if(udpReponse.IsUnicast) { OnUnicastDiscovered(this, new DiscoveredEventArgs(device)); }                
            }
        }

        /// <summary>
        /// Copies the response fields into a string-keyed dictionary: 16 entries when includeMAC is
        /// true, 13 when it is false. MAX_ITEMS only sets the starting capacity, and the dictionary
        /// grows past it.
        /// </summary>
        private IDictionary<string, string> ToMessageDictionary(IUdpMessageEventArgs e, bool includeMAC = true)
        {
            const int MAX_ITEMS = 11;
            UdpResponse udpReponse = e.Response;
            IDictionary<string, string> message = new Dictionary<string, string>(MAX_ITEMS);
            if (includeMAC)
            {
                message.Add("MacAddress", udpReponse.MacAddress);
                message.Add("MacAddressA", udpReponse.MacAddressA);
                message.Add("MacAddressB", udpReponse.MacAddressB);
            }

            message.Add("IPAddress", udpReponse.IPAddress);
            message.Add("IPAddressA", udpReponse.IPAddressA);
            message.Add("IPAddressB", udpReponse.IPAddressB);
            message.Add("HostName", udpReponse.HostName);
            message.Add("Firmware", udpReponse.Firmware);
            message.Add("PartNumber", udpReponse.PartNumber);
            message.Add("HasAdminPassword", udpReponse.HasAdminPassword);
            message.Add("ConnectionCount", udpReponse.ConnectionCount);
            message.Add("ConfirmMode", udpReponse.ConfirmMode);
            message.Add("AccessMode", udpReponse.AccessMode);
            message.Add("PresentationMode", udpReponse.PresentationMode);
            // PasswordMaskMode is the only field here that is converted with ToString.
            message.Add("PasswordMaskMode", udpReponse.PasswordMaskMode.ToString());
            message.Add("FullFirmwareVersion", udpReponse.FullFirmwareVersion);

            return message;
        }
        #region Event Listeners
        private void Device_Timeout(object sender, IDiscoveredDevice e)
        {
            // Unsubscribing first keeps the device from raising another timeout into this service.
            // The device is then removed by MAC under the lock before DeviceTimeout is raised.
            e.DeviceTimeout -= Device_Timeout;
            lock (DeviceResponses)
            {
                DeviceResponses.Remove(e.MacAddress);
            }
            OnDeviceTimeout(this, e);
        }
        #endregion // Event Listeners
        #endregion // Helper Methods
    }
}
