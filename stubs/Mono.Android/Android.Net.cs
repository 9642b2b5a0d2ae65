// Stand-in for Mono.Android: Android.Net (Uri, ConnectivityManager, NetworkInfo) over
// System.Net.NetworkInformation.
using System.Linq;
using System.Net.NetworkInformation;

namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string uriString;

        internal Uri(string uriString)
        {
            this.uriString = uriString;
        }

        public static Uri FromFile(Java.IO.File file)
        {
            return new Uri("file://" + file.Path);
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        /// <summary>What follows the authority of a hierarchical uri (scheme://authority/path); null for others.</summary>
        public string Path
        {
            get
            {
                int authority = uriString.IndexOf("://");
                int path = authority < 0 ? -1 : uriString.IndexOf('/', authority + 3);
                // Unlike Android, the query and fragment stay in the path, and nothing is decoded.
                return path < 0 ? null : uriString.Substring(path);
            }
        }

        public override string ToString()
        {
            return uriString;
        }
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
        Ethernet = 9,
    }

    /// <summary>The active network is the first interface that is up and not loopback.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo
        {
            get
            {
                var active = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                    n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                return active == null ? null : new NetworkInfo(active.NetworkInterfaceType);
            }
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(NetworkInterfaceType interfaceType)
        {
            switch (interfaceType)
            {
                case NetworkInterfaceType.Wireless80211:
                    Type = ConnectivityType.Wifi;
                    break;
                case NetworkInterfaceType.Ppp:
                case NetworkInterfaceType.Wwanpp:
                case NetworkInterfaceType.Wwanpp2:
                    Type = ConnectivityType.Mobile;
                    break;
                default:
                    Type = ConnectivityType.Ethernet;
                    break;
            }
        }

        public ConnectivityType Type { get; }

        public bool IsConnectedOrConnecting
        {
            // This is always true, because a NetworkInfo is only made for an interface found up.
            get { return true; }
        }
    }
}
