/*
 * Fetches the device list from the configured server over HTTPS and turns each device into zero,
 * one or two discovery view models, depending on which of its two network links are up.
 * GetAllClients only fetches and FromElsData only converts, so a caller passes the fetched data
 * from one to the other. The server name is read from settings on each use and falls back to a
 * fixed name, and the app resource captured at construction is the only state kept between calls.
 */
namespace Sharelink.Infrastructure.Services
{
    using Lanterex.Platform.Abstractions;
    using Lanterex.Platform.Net;
    using Lanterex.Platform.Utility;
    using Sharelink.Data.Abstractions;
    using Sharelink.Data.Abstractions.Model;
    using Sharelink.Data.Abstractions.Services;
    using Sharelink.Data.Abstractions.ViewModels;
    using Sharelink.Plugin.Utility;
    using Sharelink.Infrastructure.ViewModels;
    using Sharelink.Infrastructure.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    /// <summary>
    /// Queries the lecture-capture server for its devices and turns them into discovery view
    /// models.
    /// </summary>
    public class ElsService : IElsService
    {
        /// <summary>
        /// Captured once in the constructor and handed to every web client this service creates.
        /// </summary>
        private readonly AppResource appResource;

        public ElsService()
        {
            this.appResource = Lanterex.Platform.Utility.CrossUtility.Current.AppResourceFunc.Invoke();
        }

        public string Hostname
        {
            get
            {
                if (string.IsNullOrEmpty(Settings.Current.ElsHostname))
                {
                    // An empty setting is treated like a missing one, so both fall back to this
                    // fixed server name.
                    return "media-server.example";
                }

                return Settings.Current.ElsHostname;
            }
        }

        /// <summary>
        /// Succeeds only when the name resolves to something that looks like an IPv4 address; the
        /// address is returned either way once resolved.
        /// </summary>
        public async Task<Tuple<bool, string>> CanResolveDns()
        {
            // The name comes from Hostname at call time, so a settings change takes effect on the
            // next check without recreating the service.
            var hostaddress = await Sharelink.Plugin.Utility.CrossUtility.Current.Network.GetHostAddressAsync(this.Hostname);

            if (string.IsNullOrEmpty(hostaddress))
            {
                return new Tuple<bool, string>(false, string.Empty);
            }

            var success = Sharelink.Plugin.Utility.CrossUtility.Current.Network.IP.LooksLikeAnIPv4Address(hostaddress);

            return new Tuple<bool, string>(success, hostaddress);
        }

        public async Task<ElsData> GetAllClients()
        {
            ElsData data = await this.refreshDevices();

            return data;
        }

        /// <summary>
        /// Unlike the connect service, failures here are not caught, so network and parse errors
        /// reach the caller.
        /// </summary>
        private async Task<ElsData> refreshDevices()
        {
            // A fresh client is made for each refresh, so no connection state carries over between
            // calls.
            var client = CrossNet.WebClient.Create(string.Empty, string.Empty, string.Empty, appResource, 10000);

            // The request has no filter, so the server's whole device list comes back, unlike the
            // access-code lookup used when connecting.
            var url = new Uri("https://" + this.Hostname + "/api/els/resource/els/server/devices");

            var results = await client.DownloadDataTaskAsync(url);

            return ElsData.FromJson(Encoding.UTF8.GetString(results));
        }

        public List<IDiscoveredDeviceViewModel> FromElsData(ElsData data)
        {
            var vms = new List<IDiscoveredDeviceViewModel>();

            // Throws if Devices is null. A device with no link up adds nothing.
            foreach (ElsClient c in data.Devices)
            {
                vms.AddRange(this.createDiscoveredDeviceViewModel(c));
            }

            return vms;
        }

        private IEnumerable<IDiscoveredDeviceViewModel> createDiscoveredDeviceViewModel(ElsClient client)
        {
            IDiscoveredDeviceViewModel vm = null;

            var enumerable = new List<IDiscoveredDeviceViewModel>();

            // With both links up the device gets two entries, one with each link's address as
            // primary.
            if (client.IsLANaUp && client.IsLANbUp)
            {
                vm = new DiscoveredDeviceViewModel(this.createDiscoveredDevice(client));
                vm.Relationship = DiscoveryRelationshipFlags.Elements;
                enumerable.Add(vm);

                vm = new DiscoveredDeviceViewModel(this.createDiscoveredDeviceOnLinkB(client));
                vm.Relationship = DiscoveryRelationshipFlags.Elements;
                enumerable.Add(vm);
            }
            else if (client.IsLANaUp)
            {
                // With only link A up, a single entry is made with link A's MAC and IP as the
                // primary values.
                vm = new DiscoveredDeviceViewModel(this.createDiscoveredDevice(client));
                vm.Relationship = DiscoveryRelationshipFlags.Elements;
                enumerable.Add(vm);
            }
            else if (client.IsLANbUp)
            {
                // With only link B up, the entry still carries link A's values in its A fields;
                // only the primary MAC and IP point at link B.
                vm = new DiscoveredDeviceViewModel(this.createDiscoveredDeviceOnLinkB(client));
                vm.Relationship = DiscoveryRelationshipFlags.Elements;
                enumerable.Add(vm);
            }

            return enumerable.AsEnumerable();
        }

        private IDiscoveredDevice createDiscoveredDevice(ElsClient client)
        {
            // Both the A and B fields are always filled from the server entry, whichever links are
            // up; the primary MAC and IP start as link A's.
            return new DiscoveredDevice()
            {
                MacAddress = client.MacAddrA,
                MacAddressA = client.MacAddrA,
                MacAddressB = client.MacAddrB,
                IPAddress = client.IpAddrA,
                IPAddressA = client.IpAddrA,
                IPAddressB = client.IpAddrB,
                HostName = client.Hostname
            };
        }

        private IDiscoveredDevice createDiscoveredDeviceOnLinkB(ElsClient client)
        {
            var device = this.createDiscoveredDevice(client);
            // Only the two primary fields are overwritten, so the hostname and the A and B fields
            // match the link A entry built from the same device.
            device.MacAddress = client.MacAddrB;
            device.IPAddress = client.IpAddrB;
            return device;
        }
    }
}
