using System;

namespace Lanterex.Communication.Udp
{
    /// <summary>
    /// Control Factory client creation for the specific type of communication. 
    /// Note: Currently, only SiscUdpClient is available to communicate through UDP
    /// </summary>
    public static class Factory
    {
        /// <summary>
        /// Only the SisC protocol yields a client; every other protocol type throws
        /// NotImplementedException.
        /// </summary>
        public static class Client
        {
			/// <summary>
			/// Creates UDP client to communicate with the device based on the given protocol type
			/// </summary>
			/// <returns>The UDP client.</returns>
			/// <param name="t">The message protocol type.</param>
			public static Portable.IUdpClient Create(MessageProtocolType t)
			{
				if (t == MessageProtocolType.SisC)
				{
					return new Portable.SiscUdpClient();
				}
				throw new NotImplementedException();
			}

        }
    }
}
