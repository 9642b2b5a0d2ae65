/*
 * Process-wide Application that registers itself for activity lifecycle callbacks, initializes the
 * CurrentActivity plugin and Xamarin.Essentials, and traces each lifecycle transition at Debug
 * level. SplashActivity is skipped by every trace. OnActivityStarted and OnActivityResumed update
 * CrossCurrentActivity before that skip, so the splash still becomes the current activity.
 * OnTerminate disposes the debug logger and unregisters the callbacks.
 */
using System;
using Android.App;
using Android.Runtime;
using Android.OS;
using Plugin.CurrentActivity;
using Xamarin.Essentials;
using Sharelink.Plugin.Utility;
using Sharelink.Data.Abstractions.Enums;

namespace Sharelink.Droid
{
    [Application(Debuggable = false, ResizeableActivity = false)]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {

        /// <summary>
        /// Constructor taking a JNI handle that Xamarin.Android needs to create the managed peer of
        /// the Java application object.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
          : base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Registered before CrossCurrentActivity.Init so this class gets callbacks for the
            // first activity too.
            RegisterActivityLifecycleCallbacks(this);
            CrossCurrentActivity.Current.Init(this);
            Xamarin.Essentials.Platform.Init(this);
        }

        public override void OnTerminate()
        {

            CrossUtility.Current.DebugLogger.Dispose();

            UnregisterActivityLifecycleCallbacks(this);

            base.OnTerminate();

        }

        // for janky activity monitoring
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) { }
        /// <summary>
        /// Logs the destroyed activity's Java class name unless it is the splash.
        /// </summary>
        public void OnActivityDestroyed(Activity activity) {

            if (activity is SplashActivity) {
                return;
            }
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Debug, $"OnActivityDestroyed() activity:{activity.Class.Name}");
        }
        public void OnActivityPaused(Activity activity) {

            if (activity is SplashActivity) {
                return;
            }
            CrossUtility.Current.DebugLogger.Trace(LogLevel.Debug, $"OnActivityPaused() activity:{activity.Class.Name}");
        }

        /// <summary>
        /// Runs on the main thread for every resume; after the splash check it reinitializes the
        /// logging thread and blocks 100 ms before tracing, which delays each non-splash resume by
        /// that much.
        /// </summary>
        public void OnActivityResumed(Activity activity)
        {
            // set the current activity (viewable, not necessarily focused)
            CrossCurrentActivity.Current.Activity = activity;

            if (activity is SplashActivity)
            {
                return;
            }


            LoggingHandlerThread.Initialize();
            global::Java.Lang.Thread.Sleep(100);

            CrossUtility.Current.DebugLogger.Trace(LogLevel.Debug, $"OnActivityResumed() activity:{activity.Class.Name}");
        }
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }
        /// <summary>
        /// Same pattern as OnActivityResumed: update the current activity, skip the splash, then
        /// trace, without the logging reinitialization or sleep.
        /// </summary>
        public void OnActivityStarted(Activity activity) {
            // set the current activity (viewable, not necessarily focused)
            CrossCurrentActivity.Current.Activity = activity;

            if (activity is SplashActivity) {
                return;
            }
            
            
            CrossUtility.Current.DebugLogger.Trace(LogLevel.Debug, $"OnActivityStarted() activity:{activity.Class.Name}");
        }
        /// <summary>
        /// Logs stops for every activity except the splash.
        /// </summary>
        public void OnActivityStopped(Activity activity) {

            if (activity is SplashActivity)
            {
                return;
            }
            CrossUtility.Current.DebugLogger.Trace(LogLevel.Debug, $"OnActivityStopped() activity:{activity.Class.Name}");
        }
    }
}
