using Makaretu.Dns;
using System;
using System.Net;

namespace Sharelink.Infrastructure.mdns
{
	/// <summary>
	///   Event that a DNS messages has arrived.
	/// </summary>
	/// <seealso cref="MulticastClient.MessageReceived" />
	public class MessageEventArgs : EventArgs
	{
		/// <summary>
		///  The received message.
		/// </summary>
		public Message Message { get; set; }

		/// <summary>
		///  The network IP addess and port of the sender.
		/// </summary>
		public IPEndPoint RemoteEndPoint { get; set; }

		/// <summary>
		/// True if is a legacy unicast (Unicast Response): sent from a port other than the mDNS
		/// port 5353 (Makaretu's MulticastClient.MulticastPort, internal to its package).
		/// </summary>
		/// <seealso href="https://tools.ietf.org/html/rfc6762#section-6.7"/>
		public bool IsLegacyUnicast => RemoteEndPoint.Port != 5353;
	}
}
