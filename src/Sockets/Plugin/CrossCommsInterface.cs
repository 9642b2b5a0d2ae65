using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sockets.Plugin
{
	/// <summary>
	/// The platform's list of network interfaces, through one shared instance.
	/// </summary>
	public class CrossCommsInterface
	{
		static Lazy<CrossCommsInterface> implementation = new Lazy<CrossCommsInterface>(() => new CrossCommsInterface(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

		CrossCommsInterface() { }

		public static CrossCommsInterface Current
		{
			get { return implementation.Value; }
		}

		/// <summary>
		/// Reads the interfaces afresh on each call, so an interface that came up or went down since
		/// the last call is seen.
		/// </summary>
		public Task<List<CommsInterface>> GetAllInterfacesAsync()
		{
			return CommsInterface.GetAllInterfacesAsync();
		}
	}
}
