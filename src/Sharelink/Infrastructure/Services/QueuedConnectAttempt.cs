/*
 * Records one pending connection attempt to a discovered device. The queue type chooses which
 * address of the device is used, and DidConnect starts false so the caller can set it.
 */
using System.Net;
using System.Net.Sockets;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Services
{
	internal struct QueuedConnectAttempt
	{
		public bool DidConnect;
		public readonly QueueType QT;
		public readonly string HostOrIpAddress;
		public readonly IDiscoveredDeviceViewModel Device;

		public QueuedConnectAttempt(QueueType qt, IDiscoveredDeviceViewModel d)
		{
			DidConnect = false;

			HostOrIpAddress = string.Empty;
			QT = qt;

			// Hostname takes the host name as is. IPAddressA falls back to the primary IPAddress
			// when its value does not look like IPv4. IPAddressB has no fallback and stays empty.
			// Any other queue type leaves the string empty.
			switch (qt)
			{
				case QueueType.Hostname: 
					HostOrIpAddress = d.Model.HostName; 
					break;
				case QueueType.IPAddressA: 
					HostOrIpAddress = 
						CrossUtility.Current.Network.IP.LooksLikeAnIPv4Address(d.Model.IPAddressA) ? d.Model.IPAddressA : d.Model.IPAddress;
					break;
				case QueueType.IPAddressB: 
					HostOrIpAddress = 
						CrossUtility.Current.Network.IP.LooksLikeAnIPv4Address(d.Model.IPAddressB) ? d.Model.IPAddressB : string.Empty; 
					break;
			}
			Device = d;
		}
	}
}
