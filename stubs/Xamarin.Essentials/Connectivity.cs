// Stand-in for Xamarin.Essentials: Connectivity over System.Net.NetworkInformation. Network
// access is Internet when an interface other than loopback is up, Local when only loopback is,
// None otherwise. The phone reaches its meeting-room devices over Wi-Fi; here that LAN is the
// loopback of the run's own network namespace, so an up loopback is the WiFi profile. As on
// Android, ConnectivityChanged is raised on the main thread when a link or an address change
// (e.g. `ip link set lo down`) alters the access or the profiles.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4,
    }

    public enum ConnectionProfile
    {
        Unknown = 0,
        Bluetooth = 1,
        Cellular = 2,
        Ethernet = 3,
        WiFi = 4,
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }

        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        static readonly object gate = new object();
        static EventHandler<ConnectivityChangedEventArgs> changed;
        static NetworkAccess currentAccess;
        static ConnectionProfile[] currentProfiles;

        /// <summary>
        /// Unlike Xamarin.Essentials, which asks Android's connectivity service about each
        /// network's capabilities and can report ConstrainedInternet, this stub counts any up
        /// interface other than loopback as Internet, so ConstrainedInternet never appears here.
        /// </summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                var up = UpInterfaces();
                if (up.Any(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                {
                    return NetworkAccess.Internet;
                }
                return up.Length > 0 ? NetworkAccess.Local : NetworkAccess.None;
            }
        }

        public static IEnumerable<ConnectionProfile> ConnectionProfiles
        {
            get
            {
                return UpInterfaces()
                    .Select(n => Profile(n.NetworkInterfaceType))
                    .Distinct()
                    .ToArray();
            }
        }

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (gate)
                {
                    if (changed == null)
                    {
                        currentAccess = NetworkAccess;
                        currentProfiles = ConnectionProfiles.ToArray();
                        NetworkChange.NetworkAddressChanged += OnNetworkChanged;
                        NetworkChange.NetworkAvailabilityChanged += OnNetworkChanged;
                    }
                    changed += value;
                }
            }
            remove
            {
                lock (gate)
                {
                    changed -= value;
                    if (changed == null)
                    {
                        NetworkChange.NetworkAddressChanged -= OnNetworkChanged;
                        NetworkChange.NetworkAvailabilityChanged -= OnNetworkChanged;
                    }
                }
            }
        }

        static void OnNetworkChanged(object sender, EventArgs e)
        {
            var access = NetworkAccess;
            var profiles = ConnectionProfiles.ToArray();
            lock (gate)
            {
                if (changed == null || (access == currentAccess && profiles.SequenceEqual(currentProfiles)))
                {
                    return;
                }
                currentAccess = access;
                currentProfiles = profiles;
            }
            MainThread.BeginInvokeOnMainThread(() =>
            {
                EventHandler<ConnectivityChangedEventArgs> handler;
                lock (gate)
                {
                    handler = changed;
                }
                handler?.Invoke(null, new ConnectivityChangedEventArgs(access, profiles));
            });
        }

        static NetworkInterface[] UpInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up).ToArray();
        }

        /// <summary>
        /// No interface type maps to Bluetooth in this stub, though Xamarin.Essentials on Android
        /// reports Bluetooth for a Bluetooth network.
        /// </summary>
        static ConnectionProfile Profile(NetworkInterfaceType type)
        {
            switch (type)
            {
                case NetworkInterfaceType.Loopback:
                case NetworkInterfaceType.Wireless80211:
                    return ConnectionProfile.WiFi;
                case NetworkInterfaceType.Ppp:
                case NetworkInterfaceType.Wwanpp:
                case NetworkInterfaceType.Wwanpp2:
                    return ConnectionProfile.Cellular;
                case NetworkInterfaceType.Ethernet:
                case NetworkInterfaceType.Ethernet3Megabit:
                case NetworkInterfaceType.FastEthernetT:
                case NetworkInterfaceType.FastEthernetFx:
                case NetworkInterfaceType.GigabitEthernet:
                    return ConnectionProfile.Ethernet;
                default:
                    return ConnectionProfile.Unknown;
            }
        }
    }
}
