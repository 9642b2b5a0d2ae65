using System;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Plugin
{
	/// <summary>
	/// Cross platform DisplayManager implemenations
	/// </summary>
	public class CrossDisplay
	{
		/// <summary>
		/// PublicationOnly lets racing first readers each run Create, but all get the one published
		/// instance; a throwing Create is retried next access.
		/// </summary>
		static Lazy<IDisplay> implementation = new Lazy<IDisplay>(() => Create(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

		/// <summary>
		/// Gets if the plugin is supported on the current platform.
		/// </summary>
		public static bool IsSupported
		{
			get
			{
				// Reading this creates the implementation if it does not exist yet.
				return (implementation.Value == null ? false : true);
			}
		}

		/// <summary>
		/// Current plugin implementation to use
		/// </summary>
		public static IDisplay Current
		{
			get
			{
				var ret = implementation.Value;
				if (ret == null)
				{
					throw Exceptions.NotImplementedInReferenceAssembly();
				}
				return ret;
			}
		}

		static IDisplay Create()
		{
			return new DisplayImplementation();
		}
	}
}
