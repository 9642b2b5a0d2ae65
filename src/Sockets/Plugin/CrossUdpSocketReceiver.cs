using Sockets.Plugin.Abstractions;

namespace Sockets.Plugin
{
	/// <summary>
	/// Creates the platform UDP receiver.
	/// </summary>
	public static class CrossUdpSocketReceiver
	{
		/// <summary>
		/// A new, not yet listening receiver on every call.
		/// </summary>
		public static IUdpSocketReceiver CreateInstance()
		{
			return new UdpSocketReceiver();
		}
	}
}
