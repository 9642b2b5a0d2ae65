// Stand-in for Mono.Android: Android.App (Activity, Application with its lifecycle callbacks, the
// manifest attributes, Result, notifications and PendingIntent, Instrumentation with the requests
// an activity hands the system and the answers it gets back, the main thread's SyncContext).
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

        /// <summary>Android's Activity.onCreate/onStart/... (the base methods) report to the Application.</summary>
        internal static void DispatchActivityLifecycle(Action<IActivityLifecycleCallbacks> call)
        {
            var app = context as Application;
            if (app == null)
            {
                return;
            }
            IActivityLifecycleCallbacks[] registered;
            lock (app.callbacks)
            {
                registered = app.callbacks.ToArray();
            }
            foreach (var callback in registered)
            {
                call(callback);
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

    /// <summary>
    /// The lifecycle methods are called by the system (a host, through Instrumentation); their base
    /// implementations report to the Application's lifecycle callbacks as Android's do.
    /// </summary>
    public class Activity : Context
    {
        readonly Android.Views.Window window = new Android.Views.Window();

        public Android.Views.Window Window
        {
            get { return window; }
        }

        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            Application.DispatchActivityLifecycle(c => c.OnActivityCreated(this, savedInstanceState));
        }

        protected virtual void OnStart()
        {
            Application.DispatchActivityLifecycle(c => c.OnActivityStarted(this));
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
            Application.DispatchActivityLifecycle(c => c.OnActivityResumed(this));
        }

        protected virtual void OnPause()
        {
            Application.DispatchActivityLifecycle(c => c.OnActivityPaused(this));
        }

        protected virtual void OnStop()
        {
            Application.DispatchActivityLifecycle(c => c.OnActivityStopped(this));
        }

        protected virtual void OnDestroy()
        {
            Application.DispatchActivityLifecycle(c => c.OnActivityDestroyed(this));
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        internal void PerformStart() => OnStart();

        internal void PerformRestart() => OnRestart();

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();

        internal void PerformStop() => OnStop();

        internal void PerformDestroy() => OnDestroy();

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        /// <summary>Asks the system (Instrumentation.ExecFinishActivity) to close this activity.</summary>
        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            Instrumentation.Current?.ExecFinishActivity(this);
        }

        public virtual void OnLowMemory()
        {
        }

        public virtual void OnTrimMemory(TrimMemory level)
        {
        }

        /// <summary>Android's default: the activity finishes.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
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

        /// <summary>Handed to the system (Instrumentation.ExecStartActivityForResult): a host answers through OnActivityResult.</summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Instrumentation.Current?.ExecStartActivityForResult(this, intent, requestCode);
        }

        /// <summary>Handed to the system (Instrumentation.ExecRequestPermissions): a host answers through OnRequestPermissionsResult.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Instrumentation.Current?.ExecRequestPermissions(this, permissions, requestCode);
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

    /// <summary>
    /// The system's side of the app's components. A host calls the Call* methods as Android's
    /// ActivityThread does; StartActivity, StartActivityForResult, RequestPermissions and Finish
    /// reach the host through the Exec* methods of the first Instrumentation made (Android: the
    /// activity manager), which also tells which activity answers an intent and which features
    /// the device has.
    /// </summary>
    public class Instrumentation : Java.Lang.Object
    {
        static Instrumentation current;

        public Instrumentation()
        {
            System.Threading.Interlocked.CompareExchange(ref current, this, null);
        }

        internal static Instrumentation Current
        {
            get { return System.Threading.Volatile.Read(ref current); }
        }

        public void CallApplicationOnCreate(Application app) => app.OnCreate();

        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.PerformCreate(icicle);

        public void CallActivityOnStart(Activity activity) => activity.PerformStart();

        public void CallActivityOnRestart(Activity activity) => activity.PerformRestart();

        public void CallActivityOnResume(Activity activity) => activity.PerformResume();

        public void CallActivityOnPause(Activity activity) => activity.PerformPause();

        public void CallActivityOnStop(Activity activity) => activity.PerformStop();

        public void CallActivityOnDestroy(Activity activity) => activity.PerformDestroy();

        public void CallActivityOnActivityResult(Activity activity, int requestCode, Result resultCode, Intent data) => activity.PerformActivityResult(requestCode, resultCode, data);

        /// <summary>The user's answer: the permissions granted stay the app's (Context.CheckSelfPermission), then the activity hears it.</summary>
        public void CallActivityOnRequestPermissionsResult(Activity activity, int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            activity.PackageManager.Grant(permissions, grantResults);
            activity.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>Context.StartActivity: nothing is started unless a host handles it.</summary>
        public virtual void ExecStartActivity(Context who, Intent intent)
        {
        }

        /// <summary>Activity.StartActivityForResult: nothing is started unless a host handles it.</summary>
        public virtual void ExecStartActivityForResult(Activity who, Intent intent, int requestCode)
        {
        }

        /// <summary>Activity.RequestPermissions: nobody is asked unless a host handles it.</summary>
        public virtual void ExecRequestPermissions(Activity who, string[] permissions, int requestCode)
        {
        }

        /// <summary>Intent.ResolveActivity: the activity that answers the intent; none unless a host has one.</summary>
        public virtual ComponentName ResolveActivity(Intent intent)
        {
            return null;
        }

        /// <summary>PackageManager.HasSystemFeature: the device's features are the host's.</summary>
        public virtual bool HasSystemFeature(string name)
        {
            return false;
        }

        /// <summary>Activity.Finish: nothing is closed unless a host handles it.</summary>
        public virtual void ExecFinishActivity(Activity activity)
        {
        }
    }

    /// <summary>The main thread's SynchronizationContext (set by Looper.PrepareMainLooper): posts to the main looper.</summary>
    sealed class SyncContext : System.Threading.SynchronizationContext
    {
        public override void Post(System.Threading.SendOrPostCallback d, object state)
        {
            new Handler(Looper.MainLooper).Post(() => d(state));
        }

        public override void Send(System.Threading.SendOrPostCallback d, object state)
        {
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                d(state);
                return;
            }
            using (var done = new System.Threading.ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override System.Threading.SynchronizationContext CreateCopy()
        {
            return this;
        }
    }
}
