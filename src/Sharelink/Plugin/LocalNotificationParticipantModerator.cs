/*
 * Handles taps on the moderator notification that LocalNotifierImplementation posts for a
 * participant waiting to join. The accept and decline receivers read the LocalNotification stored
 * as JSON under KEY in the intent extras. They send an approval or a connection deletion for its
 * ConnectIdentity through the connected device, then cancel the notification posted under that
 * identity. The third receiver ignores the intent and only broadcasts a DeepLinkMessage through
 * the messaging plugin.
 */
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Newtonsoft.Json;
using Plugin.CurrentActivity;
using Sharelink.Data.Abstractions;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
using Sharelink.Infrastructure.ViewModels;

namespace Sharelink.Plugin
{
	public abstract class ModeratorBroadcastReceiver : BroadcastReceiver
	{
		/// <summary>
		/// Extras key shared with LocalNotifierImplementation, which stores the serialized
		/// notification under it before building the action intents.
		/// </summary>
		public const string KEY = "MODERATOR_KEY";
		public const string GROUP_KEY = "com.android.example.WORK_EMAIL";

		protected Activity Activity
		{
			get { return CrossCurrentActivity.Current.Activity; }
		}
	}

	[BroadcastReceiver(Enabled = true, Label = "Local Notifications Plugin Broadcast Receiver")]
	public class AcceptPendingUserBroadcastReceiver : ModeratorBroadcastReceiver
	{
		public AcceptPendingUserBroadcastReceiver() : base()
		{

		}

		public override void OnReceive(Context context, Intent intent)
		{
			LocalNotification notification = null;

			Bundle extra = intent.Extras;
			// Null or empty extras leave notification null, so the receiver returns without
			// sending anything or cancelling the notification.
			if (extra != null && !extra.IsEmpty)
			{
				notification = JsonConvert.DeserializeObject<LocalNotification>(extra.GetString(KEY));
			}

			if (notification == null)
			{
				return;
			}

			//accept
			Locator.Current.ConnectDeviceService.Device.SendMessage(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ParticipantConnectionApproved(notification.ConnectIdentity));

			//close nitification
			Android.Support.V4.App.NotificationManagerCompat manager = Android.Support.V4.App.NotificationManagerCompat.From(context);
			// Cancel uses ConnectIdentity as the notification id. It therefore only removes the
			// notification if it was posted under that id, which happens when the caller of
			// ShowPendingUserNotification passed a non-positive id or that same value.
			manager.Cancel(notification.ConnectIdentity);
		}
	}

	[BroadcastReceiver(Enabled = true, Label = "Local Notifications Plugin Broadcast Receiver")]
	public class DeclinePendingUserBroadcastReceiver : ModeratorBroadcastReceiver
	{
		public DeclinePendingUserBroadcastReceiver() : base()
		{
		}

		public override void OnReceive(Context context, Intent intent)
		{
			LocalNotification notification = null;

			Bundle extra = intent.Extras;

			if (extra != null && !extra.IsEmpty)
			{
				notification = JsonConvert.DeserializeObject<LocalNotification>(extra.GetString(KEY));
			}

			if (notification == null)
			{
				return;
			}

			//decline
			Locator.Current.ConnectDeviceService.Device.SendMessage(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.DeleteConnection(notification.ConnectIdentity));
			//close nitification
			Android.Support.V4.App.NotificationManagerCompat manager = Android.Support.V4.App.NotificationManagerCompat.From(context);
			manager.Cancel(notification.ConnectIdentity);
		}
	}

	[BroadcastReceiver(Enabled = true, Label = "Local Notifications Plugin Broadcast Receiver")]
	public class DeepLinkToPendingParticipantsBroadcastReceiver : ModeratorBroadcastReceiver
	{
		public DeepLinkToPendingParticipantsBroadcastReceiver() : base()
		{

		}
		public override void OnReceive(Context context, Intent intent)
		{
			Lanterex.Platform.Messaging.CrossMessaging.Current.Send(new Sharelink.Infrastructure.Messages.DeepLinkMessage());
		}
	}
}
