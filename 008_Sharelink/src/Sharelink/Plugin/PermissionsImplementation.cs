using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanterex.Platform.Abstractions;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Plugin
{
	/// <summary>
	/// Android implementation of IPermissions. The host grants no runtime permission and has no
	/// prompt to ask the user with, so every permission reads as Denied, a request answers Denied
	/// for each permission asked, and there is no settings screen to open.
	/// </summary>
	public class PermissionsImplementation : IPermissions
	{
		/// <summary>
		/// The instance CrossPermissions created, for the activity to hand its results to.
		/// </summary>
		public static PermissionsImplementation Current
		{
			get { return (PermissionsImplementation)CrossPermissions.Current; }
		}

		public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
		{
			return Task.FromResult(PermissionStatus.Denied);
		}

		public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
		{
			return Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => PermissionStatus.Denied));
		}

		public bool OpenAppSettings()
		{
			return false;
		}

		/// <summary>
		/// Called by the activity with the answer to a permission request. No request is made on
		/// this host, so no answer is waited for.
		/// </summary>
		public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
		{
		}
	}
}
