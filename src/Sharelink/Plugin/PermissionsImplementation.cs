using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Lanterex.Platform.Abstractions;
using Plugin.CurrentActivity;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Plugin
{
	/// <summary>
	/// Android implementation of IPermissions. A permission is granted when the activity holds
	/// every manifest permission it stands for; a request asks the user through the activity and
	/// ends when MainActivity hands the answer on; the settings screen is the app's details page.
	/// </summary>
	public class PermissionsImplementation : IPermissions
	{
		/// <summary>
		/// Request code of the permission requests; the answer of the one waiting completes it.
		/// </summary>
		const int PermissionCode = 25;

		TaskCompletionSource<Dictionary<string, Android.Content.PM.Permission>> request;

		/// <summary>
		/// The instance CrossPermissions created, for the activity to hand its results to.
		/// </summary>
		public static PermissionsImplementation Current
		{
			get { return (PermissionsImplementation)CrossPermissions.Current; }
		}

		/// <summary>
		/// The manifest's permissions each permission stands for; none for Unknown.
		/// </summary>
		static string[] GetManifestNames(Permission permission)
		{
			switch (permission)
			{
				case Permission.Camera:
					return new[] { Android.Manifest.Permission.Camera };
				case Permission.Microphone:
					return new[] { Android.Manifest.Permission.RecordAudio };
				case Permission.Photos:
					return new[] { Android.Manifest.Permission.ReadExternalStorage };
				case Permission.Storage:
					return new[] { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage };
				default:
					return new string[0];
			}
		}

		public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
		{
			var names = GetManifestNames(permission);
			if (names.Length == 0)
			{
				return Task.FromResult(PermissionStatus.Unknown);
			}
			var activity = CrossCurrentActivity.Current.Activity;
			return Task.FromResult(names.All(n => activity.CheckSelfPermission(n) == Android.Content.PM.Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied);
		}

		/// <summary>
		/// Only the permissions not yet granted are asked for, in one request; one the user does not
		/// answer (a cancelled request) stays Denied.
		/// </summary>
		public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
		{
			var results = new Dictionary<Permission, PermissionStatus>();
			foreach (var permission in permissions.Distinct())
			{
				results[permission] = await CheckPermissionStatusAsync(permission);
			}
			var denied = results.Where(r => r.Value == PermissionStatus.Denied).Select(r => r.Key).ToList();
			if (denied.Count == 0)
			{
				return results;
			}

			request = new TaskCompletionSource<Dictionary<string, Android.Content.PM.Permission>>();
			CrossCurrentActivity.Current.Activity.RequestPermissions(denied.SelectMany(GetManifestNames).Distinct().ToArray(), PermissionCode);
			var answers = await request.Task;
			foreach (var permission in denied)
			{
				results[permission] = GetManifestNames(permission).All(n => answers.TryGetValue(n, out var answer) && answer == Android.Content.PM.Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied;
			}
			return results;
		}

		public bool OpenAppSettings()
		{
			var context = CrossCurrentActivity.Current.Activity ?? Application.Context;
			var intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
			intent.AddFlags(ActivityFlags.NewTask);
			intent.SetData(Android.Net.Uri.Parse("package:" + context.PackageName));
			context.StartActivity(intent);
			return true;
		}

		/// <summary>
		/// Called by the activity with the answer to a permission request: the waiting request
		/// gets each permission asked with the user's answer.
		/// </summary>
		public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
		{
			var waiting = request;
			if (requestCode != PermissionCode || waiting == null)
			{
				return;
			}
			request = null;
			var answers = new Dictionary<string, Android.Content.PM.Permission>();
			for (int i = 0; i < permissions.Length; i++)
			{
				answers[permissions[i]] = grantResults[i];
			}
			waiting.SetResult(answers);
		}
	}
}
