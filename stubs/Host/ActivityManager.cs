// Stand-in for Android's activity manager: creates the app's [Application] class and its
// MainLauncher activity as the manifest says, keeps the activities in a back stack and moves them
// through their lifecycle (through Instrumentation) on the main thread, as Android does for
// StartActivity, Finish, going to the background, coming back and closing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Host
{
    sealed class ActivityManager : Instrumentation
    {
        enum State
        {
            Created,
            Started,
            Resumed,
            Paused,
            Stopped,
            Destroyed,
        }

        readonly Assembly app;
        readonly Handler main;
        readonly List<Activity> stack = new List<Activity>();
        readonly Dictionary<Activity, State> states = new Dictionary<Activity, State>();
        int pendingStarts;

        public ActivityManager(Assembly app, Handler main)
        {
            this.app = app;
            this.main = main;
        }

        /// <summary>The activity the manifest names to start the app ([Activity(MainLauncher = true)]), null if none.</summary>
        public Type Launcher
        {
            get { return AppTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true); }
        }

        /// <summary>The activity on top of the back stack (null when none is left).</summary>
        public Activity Current
        {
            get { return stack.LastOrDefault(); }
        }

        /// <summary>Whether the top activity is resumed (the app is on screen).</summary>
        public bool InForeground
        {
            get { return Current != null && states[Current] == State.Resumed; }
        }

        IEnumerable<Type> AppTypes()
        {
            try
            {
                return app.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>The app's start: its Application (or Android's own), then the launcher activity.</summary>
        public void Launch()
        {
            var appType = AppTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
            Application application;
            if (appType != null)
            {
                Log.Write("application " + appType.FullName);
                application = (Application)Activator.CreateInstance(appType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            }
            else
            {
                Log.Write("no [Application] class: Android's own Application");
                application = new Application();
            }
            CallApplicationOnCreate(application);
            StartNow(Launcher);
        }

        public override void ExecStartActivity(Context who, Intent intent)
        {
            var name = intent.Component?.ClassName;
            var type = name == null ? null : AppTypes().FirstOrDefault(t => t.FullName == name && typeof(Activity).IsAssignableFrom(t));
            if (type == null)
            {
                Log.Write("startActivity " + (intent.Action ?? name) + (intent.Type != null ? " (" + intent.Type + ")" : "") + ": no activity of the app; another app's, not shown here");
                return;
            }
            // As on Android, the activity starts after the caller's current work.
            pendingStarts++;
            main.Post(() =>
            {
                pendingStarts--;
                StartNow(type);
            });
        }

        public override void ExecFinishActivity(Activity activity)
        {
            main.Post(() => FinishNow(activity));
        }

        /// <summary>The caller pauses, the new activity is created, started and resumed, then the caller stops.</summary>
        void StartNow(Type type)
        {
            var previous = Current;
            if (previous != null && states[previous] == State.Resumed)
            {
                Move(previous, State.Paused);
            }
            Log.Write("activity " + type.FullName);
            var activity = (Activity)Activator.CreateInstance(type);
            stack.Add(activity);
            states[activity] = State.Created;
            CallActivityOnCreate(activity, null);
            if (activity.IsFinishing)
            {
                // Finished in OnCreate: destroyed at once, never shown.
                FinishNow(activity);
                return;
            }
            Move(activity, State.Resumed);
            if (previous != null && states[previous] == State.Paused && !previous.IsFinishing)
            {
                Move(previous, State.Stopped);
            }
        }

        /// <summary>The finishing activity pauses, the one below comes back, then the finishing one stops and is destroyed.</summary>
        void FinishNow(Activity activity)
        {
            if (!states.ContainsKey(activity) || states[activity] == State.Destroyed)
            {
                return;
            }
            bool top = activity == Current;
            if (states[activity] == State.Resumed)
            {
                Move(activity, State.Paused);
            }
            stack.Remove(activity);
            if (top && Current != null)
            {
                Move(Current, State.Resumed);
            }
            Move(activity, State.Destroyed);
            if (stack.Count == 0 && pendingStarts == 0)
            {
                Log.Write("no activity left: the app is closed");
                Looper.MainLooper.Quit();
            }
        }

        /// <summary>Home: the top activity pauses and stops.</summary>
        public void ToBackground()
        {
            if (Current != null && states[Current] == State.Resumed)
            {
                Move(Current, State.Stopped);
            }
        }

        /// <summary>Back to the app: the top activity restarts, starts and resumes.</summary>
        public void ToForeground()
        {
            if (Current != null)
            {
                Move(Current, State.Resumed);
            }
        }

        /// <summary>Every activity, the top one first, is paused, stopped and destroyed.</summary>
        public void CloseAll()
        {
            while (stack.Count > 0)
            {
                var activity = Current;
                Move(activity, State.Destroyed);
                stack.Remove(activity);
            }
        }

        /// <summary>
        /// Moves an activity through the lifecycle to the wanted state: forward Created, Started,
        /// Resumed; back Paused, Stopped (and again from Stopped: OnRestart, then Started); Destroyed.
        /// </summary>
        void Move(Activity activity, State target)
        {
            while (states[activity] != target)
            {
                var state = states[activity];
                State next;
                switch (state)
                {
                    case State.Created:
                        next = target == State.Destroyed ? State.Destroyed : State.Started;
                        break;
                    case State.Started:
                        next = target == State.Resumed ? State.Resumed : State.Stopped;
                        break;
                    case State.Resumed:
                        next = State.Paused;
                        break;
                    case State.Paused:
                        next = target == State.Resumed ? State.Resumed : State.Stopped;
                        break;
                    case State.Stopped:
                        next = target == State.Destroyed ? State.Destroyed : State.Started;
                        break;
                    default:
                        return;
                }
                if (state == State.Stopped && next == State.Started)
                {
                    CallActivityOnRestart(activity);
                }
                states[activity] = next;
                switch (next)
                {
                    case State.Started:
                        CallActivityOnStart(activity);
                        break;
                    case State.Resumed:
                        CallActivityOnResume(activity);
                        break;
                    case State.Paused:
                        CallActivityOnPause(activity);
                        break;
                    case State.Stopped:
                        CallActivityOnStop(activity);
                        break;
                    case State.Destroyed:
                        CallActivityOnDestroy(activity);
                        break;
                }
            }
        }
    }
}
