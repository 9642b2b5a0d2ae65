/*
 * Carries the outcome of an activity result: the request code it was raised for, the returned
 * intent and the result code.
 */
using Android.App;
using Android.Content;

namespace Sharelink.Plugin
{
	public class ActivityPermissionResult
	{
		public const int REQUEST_WEBRTC = 1;
		public const int REQUEST_SAF = 99;

		public ActivityPermissionResult(int request)
		{
			RequestCode = request;
		}

		public int RequestCode { get; private set; }

		public Intent Intent { get; set; }

		public Result Result { get; set; }
	}

}
