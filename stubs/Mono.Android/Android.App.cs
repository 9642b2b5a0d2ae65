// Stand-in for Mono.Android: Android.App (Activity, Application with its lifecycle callbacks, the
// manifest attributes, Result, notifications and PendingIntent).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }

        public Android.Content.PM.LaunchMode LaunchMode { get; set; }

        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }

        public bool ResizeableActivity { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }

        public string Label { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    /// <summary>The first Application constructed is the app's context (Application.Context).</summary>
    public class Application : Context
    {
        static Context context;
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
        {
            System.Threading.Interlocked.CompareExchange(ref context, this, null);
        }

        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            System.Threading.Interlocked.CompareExchange(ref context, this, null);
        }

        public static Context Context
        {
            get { return context; }
        }

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (callbacks)
            {
                callbacks.Add(callback);
            }
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (callbacks)
            {
                callbacks.Remove(callback);
            }
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);

            void OnActivityStarted(Activity activity);

            void OnActivityResumed(Activity activity);

            void OnActivityPaused(Activity activity);

            void OnActivityStopped(Activity activity);

            void OnActivitySaveInstanceState(Activity activity, Bundle outState);

            void OnActivityDestroyed(Activity activity);
        }
    }

    public class Activity : Context
    {
        readonly Android.Views.Window window = new Android.Views.Window();

        public Android.Views.Window Window
        {
            get { return window; }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnLowMemory()
        {
        }

        public virtual void OnTrimMemory(TrimMemory level)
        {
        }

        public virtual void OnBackPressed()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }

        /// <summary>Runs at once on the main thread (or when there is no main looper), else posts to it.</summary>
        public void RunOnUiThread(Action action)
        {
            var main = Looper.MainLooper;
            if (main == null || Looper.MyLooper() == main)
            {
                action();
            }
            else
            {
                new Handler(main).Post(action);
            }
        }

        /// <summary>No activity is started by the stand-in itself.</summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
        }

        /// <summary>No activity is started by the stand-in itself.</summary>
        public void StartActivity(Type activityType)
        {
        }

        /// <summary>No activity is closed by the stand-in itself.</summary>
        public virtual void Finish()
        {
        }
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title { get; set; }

        internal string Text { get; set; }
    }

    public enum NotificationImportance
    {
        Max = 5,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; }

        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x8000000,
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent)
        {
            Intent = intent;
        }

        internal Intent Intent { get; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(intent);
        }
    }
}
