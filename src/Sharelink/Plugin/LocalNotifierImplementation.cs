/*
 * Posts local notifications through NotificationManagerCompat on a channel created when the object
 * is constructed. The pending-participant notification carries the serialized LocalNotification in
 * its accept and decline action intents, which go to the moderator broadcast receivers. Tapping
 * its body broadcasts to the deep-link receiver. Both show methods run synchronously, catch any
 * exception and return an already completed task holding true on success and false on failure.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Newtonsoft.Json;
using Plugin.CurrentActivity;
using Sharelink.Data.Abstractions;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
using Sharelink.Infrastructure.Messages;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Plugin.Abstractions;
using DAbstractions = Sharelink.Data.Abstractions;

namespace Sharelink.Plugin
{
	internal class LocalNotifierImplementation : ILocalNotifications
	{
		private static Random random = new Random();
		private static readonly int NOTIFICATION_ID = 1000;
		private static readonly string CHANNEL_ID = "location_notification";
		/// <summary>
		/// Per-instance counter passed to SetNumber; the post-increment means the first
		/// notification shows 0, the next 1, and so on.
		/// </summary>
		private int count = 0;

		public LocalNotifierImplementation()
		{
			// On API 26 and later notifications are only shown on an existing channel, and
			// creating it needs a current activity at construction time.
			CreateNotificationChannel();
		}

		private Intent CreateActionIntent(string action, string id, System.Type t)
		{
			// Random fallback in 100 to 1999 (upper bound exclusive), used only when id is null or
			// empty, which the ids passed by ShowPendingUserNotification never are.
			string randomID = random.Next(100, 2000).ToString();
			if (string.IsNullOrEmpty(id))
			{
				id = randomID;
			}
			var ret = new Intent(Activity, t);
			// Appending the id makes the action unique per connection, e.g. ACCEPT plus 42 gives
			// ACCEPT42. PendingIntent matching ignores extras and every request code here is 0, so
			// without the suffix all accept intents would share one PendingIntent and
			// UpdateCurrent would overwrite the earlier payload.
			return ret.SetAction(action + id);
		}

		protected Activity Activity
		{
			get { return CrossCurrentActivity.Current.Activity; }
		}

		private void CreateNotificationChannel()
		{
			if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
			{
				string name = "Local Notifications";
				string description = "ShareLink Pro notifications";
				var channel = new NotificationChannel(CHANNEL_ID, name, NotificationImportance.Max)
				{
					Description = description,
				};
				var notificationManager = (NotificationManager)Activity.GetSystemService(Android.Content.Context.NotificationService);
				notificationManager.CreateNotificationChannel(channel);
			}
		}

		#region ILocalNotifications
		public Task<bool> ShowPendingUserNotification(int cnnectionId, double timeInterval, LocalNotification notification)
		{
			Exception error = null;
			var completion = new TaskCompletionSource<bool>();

			int connectId = cnnectionId;
			// A non-positive id falls back to the notification's own identity, e.g. 0 becomes
			// ConnectIdentity; connectId then serves both as the action suffix and as the
			// notification id.
			if (connectId <= 0)
			{
				connectId = notification.ConnectIdentity;
			}

			try
			{
				string serializedObject = JsonConvert.SerializeObject(notification);
				Bundle mBundle = new Bundle();
				mBundle.PutString(ModeratorBroadcastReceiver.KEY, serializedObject);

				var acceptIntent = CreateActionIntent("ACCEPT", connectId.ToString(), typeof(AcceptPendingUserBroadcastReceiver));
				acceptIntent.PutExtras(mBundle);
				var acceptPendingIntent = PendingIntent.GetBroadcast(Activity, 0, acceptIntent, PendingIntentFlags.UpdateCurrent);

				var declineIntent = CreateActionIntent("DECLINE", connectId.ToString(), typeof(DeclinePendingUserBroadcastReceiver));
				declineIntent.PutExtras(mBundle);
				var declinePendingIntent = PendingIntent.GetBroadcast(Activity, 0, declineIntent, PendingIntentFlags.UpdateCurrent);

				// This intent has no per-connection action and no extras, so every pending-user
				// notification shares one content PendingIntent.
				var displayIntent = new Intent(Activity, typeof(DeepLinkToPendingParticipantsBroadcastReceiver));
				var displayPendingIntent = PendingIntent.GetBroadcast(Activity, 0, displayIntent, PendingIntentFlags.UpdateCurrent);

				var builder = new NotificationCompat.Builder(Activity, CHANNEL_ID)
					.SetAutoCancel(true)
					.SetVisibility(NotificationCompat.VisibilityPublic)
					.SetContentIntent(displayPendingIntent)
					.SetNumber(count++)
					.SetOngoing(true)
					.SetContentTitle(notification.Title)
					.SetContentText(notification.Body)
					.SetDefaults(NotificationCompat.DefaultAll)
					.SetGroup(ModeratorBroadcastReceiver.GROUP_KEY)
					.SetGroupSummary(true)
					.SetGroupAlertBehavior(NotificationCompat.GroupAlertSummary)
					.SetSmallIcon(Resource.Drawable.plugin_lc_smallicon)
					.AddAction(Resource.Drawable.plugin_lc_smallicon, "ACCEPT", acceptPendingIntent)
					.AddAction(Resource.Drawable.plugin_lc_smallicon, "DECLINE", declinePendingIntent);

				var manager = NotificationManagerCompat.From(Activity);
				manager.Notify(connectId, builder.Build());
			}
			catch (Exception e)
			{
				error = e;
			}

			if (error != null)
			{
				completion.SetResult(false);
			}
			else
			{
				completion.SetResult(true);
			}

			// The task is already completed here, so Wait returns at once and the caller receives
			// a finished task.
			completion.Task.Wait();
			return completion.Task;
		}

		public Task<bool> ShowSimpleNotification(int id, double timeInterval, string title, string body)
		{
			var completion = new TaskCompletionSource<bool>();
			int notificationId = id;
			Exception error = null;

			try
			{
				var builder = new NotificationCompat.Builder(Activity, CHANNEL_ID)
					.SetAutoCancel(true)
					.SetVisibility(NotificationCompat.VisibilityPublic)
					.SetContentTitle(title)
					.SetContentText(body)
					.SetDefaults(NotificationCompat.DefaultAll)
					.SetGroup(ModeratorBroadcastReceiver.GROUP_KEY)
					.SetSmallIcon(Resource.Drawable.plugin_lc_smallicon);

				var manager = NotificationManagerCompat.From(Activity);
				// No actions or content intent are attached, and reusing the caller's id replaces
				// the earlier notification.
				manager.Notify(notificationId, builder.Build());

			}
			catch (Exception e)
			{
				error = e;
			}

			if (error != null)
			{
				completion.SetResult(false);
			}
			else
			{
				completion.SetResult(true);
			}

			completion.Task.Wait();
			return completion.Task;
		}

		public void Cancel(string id)
		{
			throw new NotImplementedException();
		}
		#endregion
	}
}
