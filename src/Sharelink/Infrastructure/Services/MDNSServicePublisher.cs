/*
 * Advertises two mDNS services, one built from the "airplay" entry in eth and one from the "raop"
 * entry, both at the single address passed in. The constructor reads the first entry of each type
 * and its first Info synchronously. It then starts an unawaited background task that creates the
 * multicast service, builds both profiles with TXT properties copied from those details,
 * advertises them and starts multicasting. MDNSServiceStop unadvertises and stops only once both
 * profiles exist, so a stop issued before that task finishes does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Sharelink.Infrastructure.mdns;
using Sharelink.Data.Abstractions;
using Makaretu.Dns;

namespace Sharelink.Infrastructure.Services
{
    public class MDNSServicePublisher
    {
        #region Instance

        /// <summary>
        /// These four fields are assigned only inside the background task started by the
        /// constructor.
        /// </summary>
        MulticastService mdns = null;
        ServiceDiscovery sd = null;
        /// <summary>
        /// service1 is the airplay profile, named by the hostname; service2 is the raop profile,
        /// named by its own Name.
        /// </summary>
        ServiceProfile service1 = null;
        ServiceProfile service2 = null;
        string _ip;
        DomainName _hostname;
        string _macaddress;

        /// <summary>
        /// Although eth defaults to null, it is dereferenced at once, so a null eth or a missing
        /// "airplay" or "raop" entry throws NullReferenceException before the task starts.
        /// </summary>
        public MDNSServicePublisher(string ipaddress, string hostname, IAirplayAvahiInterface eth = null)
        {
            IAirplayServiceDetails airplay_tcp = eth.Services.Where(a => a.Type == "airplay").FirstOrDefault().Info.FirstOrDefault();
            IAirplayServiceDetails airplay_raop = eth.Services.Where(a => a.Type == "raop").FirstOrDefault().Info.FirstOrDefault();

            _hostname = hostname;
            _macaddress = airplay_tcp.MacAddress;

            IAirplayServiceProperties _airplay_tcp_list = airplay_tcp.Properties;
            IAirplayServiceProperties airplay_raop_list = airplay_raop.Properties;

            // Replace removes every "local." occurrence, so "_svc._tcp.local." becomes
            // "_svc._tcp.".
            DomainName serviceType1 = airplay_tcp.Type.Replace("local.", "");
            DomainName serviceType2 = airplay_raop.Type.Replace("local.", "");
            // Convert.ToUInt16 throws if the Port value falls outside 0 to 65535.
            ushort servicePort1 = Convert.ToUInt16(airplay_tcp.Port);
            ushort servicePort2 = Convert.ToUInt16(airplay_raop.Port);
            DomainName serviceName2 = airplay_raop.Name.Replace("local.", "");

            _ip = ipaddress;

            // The task is held only in a local variable and never awaited, so exceptions inside it
            // do not reach the constructor's caller.
            var t = Task.Run(() =>
            {
                mdns = new MulticastService();
                // IPv6 is turned off, so the service runs on IPv4 only.
                mdns.UseIpv6 = false;

                foreach(IPAddress ip in MulticastService.GetIPAddresses())
                {
                }

                mdns.QueryReceived += (s, e) =>
                {
                    var names = e.Message.Questions
                        .Select(q => q.Name + " " + q.Type);
                };
                mdns.AnswerReceived += (s, e) =>
                {
                    var names = e.Message.Answers
                        .Select(q => q.Name + " " + q.Type)
                        .Distinct();
                };
                mdns.NetworkInterfaceDiscovered += (s, e) =>
                {
                    foreach (var nic in e.NetworkInterfaces)
                    {
                    }
                };

                sd = new ServiceDiscovery(mdns);

                // The only address announced comes from ipaddress; IPAddress.Parse throws
                // FormatException on invalid text, inside the task.
                List<IPAddress> ad = new List<IPAddress>();

                    ad.Add(IPAddress.Parse(_ip));

                service1 = new ServiceProfile(
                _hostname,
                serviceType1,
                servicePort1,
                ad);

                service1.AddProperty("DeviceId", _macaddress);
                service1.AddProperty("Features", _airplay_tcp_list.Features);
                service1.AddProperty("Flags", _airplay_tcp_list.Flags);
                service1.AddProperty("Model", _airplay_tcp_list.Model);
                service1.AddProperty("pi", _airplay_tcp_list.pi);
                service1.AddProperty("pk", _airplay_tcp_list.pk);
                service1.AddProperty("srcvers", _airplay_tcp_list.srcvers);
                service1.AddProperty("vv", _airplay_tcp_list.vv);

                service2 = new ServiceProfile(
                serviceName2,
                serviceType2,
                servicePort2,
                ad);
                service2.AddProperty("am", airplay_raop_list.am);
                service2.AddProperty("ch", airplay_raop_list.ch);
                service2.AddProperty("cn", airplay_raop_list.cn);
                service2.AddProperty("da", airplay_raop_list.da);
                service2.AddProperty("ek", airplay_raop_list.ek);
                service2.AddProperty("et", airplay_raop_list.et);
                service2.AddProperty("md", airplay_raop_list.md);
                service2.AddProperty("pw", airplay_raop_list.pw);
                service2.AddProperty("sm", airplay_raop_list.sm);
                service2.AddProperty("sr", airplay_raop_list.sr);
                service2.AddProperty("ss", airplay_raop_list.ss);
                service2.AddProperty("sv", airplay_raop_list.sv);
                service2.AddProperty("tp", airplay_raop_list.tp);
                service2.AddProperty("txtvers", airplay_raop_list.txtvers);
                service2.AddProperty("vn", airplay_raop_list.vn);
                service2.AddProperty("vs", airplay_raop_list.vs);
                service2.AddProperty("sf", airplay_raop_list.sf);
                service2.AddProperty("ft", airplay_raop_list.ft);
                service2.AddProperty("pk", airplay_raop_list.pk);
                service2.AddProperty("vv", airplay_raop_list.vv);

                // Both profiles are registered before Start, so they are already in place when the
                // service begins answering.
                sd.Advertise(service2);
                sd.Advertise(service1);

                mdns.Start();
            });
        }
        #endregion


        #region MDNS

        /// <summary>
        /// Unadvertises in the reverse order of advertising. If either profile is still null, for
        /// example because the background task has not finished or has failed, the method leaves
        /// everything running.
        /// </summary>
        public void MDNSServiceStop()
        {

            if ((service1 != null) && (service2 != null))
            {
                sd.Unadvertise(service2);
                sd.Unadvertise(service1);

                mdns.Stop();
            }
        }

        #endregion
    }
}
