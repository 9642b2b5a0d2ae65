using Sockets.Plugin.Abstractions;
using System;

namespace Lanterex.Communication.Udp.Portable
{
    /// <summary>
    /// Struct to hold the UDP packet passing across the wire
    /// </summary>
    public struct UdpDataContext
    {
        UdpSocketMessageReceivedEventArgs mResponse;

        public UdpDataContext(UdpSocketMessageReceivedEventArgs response)
        {
            if (response == null)
            {
                throw new ArgumentNullException("response is null");
            }
            mResponse = response;
        }

        /// <summary>
        /// Gets the response from the UDP-enabled device
        /// </summary>
        /// <value>The response.</value>
        public UdpSocketMessageReceivedEventArgs Response
        {
            // A default-constructed struct skips this check, and Response is then null.
            get
            {
                return mResponse;
            }
        }
    }
}
