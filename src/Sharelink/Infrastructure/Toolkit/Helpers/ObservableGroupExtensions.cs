/*
 * Lookup, deduplication and sorting helpers for collections of discovered-device view models,
 * matching on the MacAddress, IPAddress and HostName of each view model's Model. Exists reports
 * whether any device matches; FindMatch returns the match, preferring MAC and falling back to IP,
 * and on an IP match overwrites that device's identity fields with the incoming values. The sort
 * helpers return lazily ordered sequences: IP order comes from IPDiscoveryComparer and user-count
 * order from the parsed ConnectionCount.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Sharelink.Infrastructure.Toolkit.Helpers
{
    using Sharelink.Data.Abstractions.Model;
    using Sharelink.Data.Abstractions.ViewModels;
    using Sharelink.Plugin.Utility;

    public static class ObservableGroupExtensions
    {
        public static bool Exists(this IEnumerable<IDiscoveredDeviceViewModel> devices, string macAddress)
        {
            if (string.IsNullOrWhiteSpace(macAddress))
                return false;
            // string.Compare here is case-sensitive, so MAC text differing only in letter case
            // does not match.
            return devices.Any(d => string.Compare(d.Model.MacAddress, macAddress) == 0);
        }

        public static bool Exists(this IEnumerable<IDiscoveredDeviceViewModel> devices, string ip, string hostName, string macAddress = "")
        {
            // Each criterion is checked against the whole list on its own, so a device sharing
            // only the host name, or another device sharing only the IP, is enough for true.
            List<bool> checklist = new List<bool>(3);
            checklist.Add(devices.Any(d => string.Compare(d.Model.IPAddress, ip) == 0));
            checklist.Add(devices.Any(d => string.Compare(d.Model.HostName, hostName) == 0));
            // A blank macAddress makes this check false for every device rather than matching
            // devices whose MAC is also blank.
            checklist.Add(devices.Any(d => !string.IsNullOrWhiteSpace(macAddress) && string.Compare(d.Model.MacAddress, macAddress) == 0));
            // When ip does not look like an IPv4 or IPv6 address, it may be a host name, so it is
            // also compared to HostName ignoring case.
            if (!CrossUtility.Current.Network.IP.LooksLikeAnIPv4orIPv6Address(ip))
                checklist.Add(devices.Any(d => string.Compare(d.Model.HostName, ip.ToString(), true) == 0));
            return checklist.Any(b => b);
        }

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // A null comparer makes the HashSet use the default equality comparer for TKey.
            return source.DistinctBy(keySelector, null);
        }

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (keySelector == null)
                throw new ArgumentNullException(nameof(keySelector));

            // The argument checks sit outside the iterator, so they throw when DistinctBy is
            // called; the iterator body runs only once the result is enumerated.
            return DistinctByIterator(source, keySelector, comparer);
        }

        private static IEnumerable<TSource> DistinctByIterator<TSource, TKey>(IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            var seenKeys = new HashSet<TKey>(comparer);

            foreach (TSource element in source)
            {
                // HashSet.Add returns false for a key already seen, so the first element for each
                // key is kept in source order: keys A, B, A yield the first A, then B.
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }

        public static IDiscoveredDeviceViewModel FindMatch(this IEnumerable<IDiscoveredDeviceViewModel> devices, string macAddress)
        {
            if (string.IsNullOrWhiteSpace(macAddress))
                return null;
            // Returns null when no device has this MAC.
            return devices.Where(d => string.Compare(d.Model.MacAddress, macAddress) == 0).FirstOrDefault();
        }

        public static IDiscoveredDeviceViewModel FindMatch(this IEnumerable<IDiscoveredDeviceViewModel> devices, IDiscoveredDevice device)
        {
            if (device == null)
                return null;
            string macAddress = device.MacAddress;
            string ipAddress = device.IPAddress;
            string hostName = device.HostName;
            // The MAC match ignores case, and a blank incoming MAC matches no device.
            IDiscoveredDeviceViewModel existing = devices.Where(d => !string.IsNullOrWhiteSpace(macAddress) && string.Compare(d.Model.MacAddress, macAddress, true) == 0).FirstOrDefault();
            if (existing != null)
                return existing;
            // The IP fallback compares case-sensitively.
            IDiscoveredDeviceViewModel existingIP = devices.Where(d => string.Compare(d.Model.IPAddress, ipAddress) == 0).FirstOrDefault();
            if (existing == null && existingIP != null)
            {
                // The found view model is changed in place, so the caller's list reflects the
                // incoming MAC, which may be blank, and the incoming host name.
                existingIP.Model.MacAddress = macAddress;
                existingIP.Model.IPAddress = ipAddress;
                existingIP.Model.HostName = hostName;
                return existingIP;
            }
            return null;
        }



        public static IEnumerable<IDiscoveredDeviceViewModel> OrderByIPAddressDescending(this IList<IDiscoveredDeviceViewModel> devices)
        {
            // IPDiscoveryComparer receives whole view models, so the IP ordering rules are defined
            // there.
            return devices.OrderByDescending(x => x, new IPDiscoveryComparer());
        }

        public static IEnumerable<IDiscoveredDeviceViewModel> OrderByIPAddressAscending(this IList<IDiscoveredDeviceViewModel> devices)
        {
            return devices.OrderBy(x => x, new IPDiscoveryComparer());
        }

        public static IEnumerable<IDiscoveredDeviceViewModel> OrderByHostNameDescending(this IList<IDiscoveredDeviceViewModel> devices)
        {
            return devices.OrderByDescending(x => x.Model.HostName);
        }

        public static IEnumerable<IDiscoveredDeviceViewModel> OrderByHostNameAscending(this IList<IDiscoveredDeviceViewModel> devices)
        {
            return devices.OrderBy(x => x.Model.HostName);
        }

        public static IEnumerable<IDiscoveredDeviceViewModel> OrderByUserCountDescending(this IList<IDiscoveredDeviceViewModel> devices)
        {
            // ConnectionCount is text; null or non-numeric values count as 0, so "abc" and "0"
            // tie, and the stable LINQ sort keeps tied devices in list order.
            return devices.OrderByDescending(x => int.TryParse(x.Model.ConnectionCount, out var n) ? n : 0);
        }

        public static IEnumerable<IDiscoveredDeviceViewModel> OrderByUserCountAscending(this IList<IDiscoveredDeviceViewModel> devices)
        {
            return devices.OrderBy(x => int.TryParse(x.Model.ConnectionCount, out var n) ? n : 0);
        }
    }
}
