/*
 * Wraps one communications interface so that its broadcast address can be read through
 * IUnicastNetworkInformation.
 */
using System;
using Sockets.Plugin.Abstractions;

namespace Lanterex.Communication.Udp.Portable
{
    class UnicastNetworkInformation : IUnicastNetworkInformation
    {
        public UnicastNetworkInformation(ICommsInterface ni)
        {
            NetworkInterface = ni;

        }
        public string BroadcastAddress
        {
            get
            {
                // The constructor accepts null, so this check reports a missing interface as
                // InvalidOperationException rather than a NullReferenceException.
                if (NetworkInterface == null)
                {
                    throw new InvalidOperationException("CommsInterface is null");
                }
                return NetworkInterface.BroadcastAddress;
            }
        }
        public ICommsInterface NetworkInterface { get; private set; }


    }
}
