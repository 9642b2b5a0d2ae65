using System;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Plugin
{
	/// <summary>
	/// Cross platform Permissions API implementation.
	/// </summary>
	public static class CrossPermissions
	{
		/// <summary>
		/// PublicationOnly: concurrent first calls may each build an implementation, but only one
		/// is kept; an exception from CreatePermissions is not cached.
		/// </summary>
		static Lazy<IPermissions> implementation = new Lazy<IPermissions>(() => CreatePermissions(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

		/// <summary>
		/// Gets if the plugin is supported on the current platform.
		/// </summary>
		public static bool IsSupported
		{
			// Forces creation of the implementation, so this can throw whatever CreatePermissions
			// throws.
			get { return implementation.Value == null ? false : true; }
		}

		/// <summary>
		/// Current plugin implementation
		/// </summary>
		public static IPermissions Current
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


		/// <summary>
		/// Create a new IPermissions
		/// </summary>
		/// <returns></returns>
		static IPermissions CreatePermissions()
		{
			return new PermissionsImplementation();
		}
	}

}
