// Stand-in for the Android support library v4 bindings: Android.Support.V4.App
// (NotificationCompat, NotificationManagerCompat) and Android.Support.V4.Content (FileProvider).
// A posted notification is written to standard output.
using System;
using Android.App;
using Android.Content;

namespace Android.Support.V4.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public const int DefaultAll = -1;
        public const int GroupAlertSummary = 1;
        public const int VisibilityPublic = 1;

        public class Builder : Java.Lang.Object
        {
            string title;
            string text;

            /// <summary>
            /// The context and channel id are ignored.
            /// </summary>
            public Builder(Context context, string channelId)
            {
            }

            /// <summary>
            /// Every setter except SetContentTitle and SetContentText stores nothing. Android's
            /// builder keeps each of these settings.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel)
            {
                return this;
            }

            public Builder SetVisibility(int visibility)
            {
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                return this;
            }

            public Builder SetNumber(int number)
            {
                return this;
            }

            public Builder SetOngoing(bool ongoing)
            {
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                this.text = text;
                return this;
            }

            public Builder SetDefaults(int defaults)
            {
                return this;
            }

            public Builder SetGroup(string groupKey)
            {
                return this;
            }

            public Builder SetGroupSummary(bool isGroupSummary)
            {
                return this;
            }

            public Builder SetGroupAlertBehavior(int groupAlertBehavior)
            {
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                return this;
            }

            public Builder AddAction(int icon, string title, PendingIntent intent)
            {
                return this;
            }

            public Notification Build()
            {
                return new Notification { Title = title, Text = text };
            }
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        NotificationManagerCompat()
        {
        }

        public static NotificationManagerCompat From(Context context)
        {
            return new NotificationManagerCompat();
        }

        public void Notify(int id, Notification notification)
        {
            Console.WriteLine("Notification " + id + ": " + notification.Title + ": " + notification.Text);
        }

        /// <summary>
        /// Does nothing here. Android removes the posted notification.
        /// </summary>
        public void Cancel(int id)
        {
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            // Only the file name is kept, and any path is accepted. Android's FileProvider maps
            // the path through its configured roots and throws IllegalArgumentException for a file
            // outside them.
            return new Android.Net.Uri("content://" + authority + "/" + file.Name);
        }
    }
}
