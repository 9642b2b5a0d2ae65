// Stand-in for Android's activity manager: creates the app's [Application] class and its
// MainLauncher activity as the manifest says, keeps the activities in a back stack and moves them
// through their lifecycle (through Instrumentation) on the main thread, as Android does for
// StartActivity, Finish, going to the background, coming back and closing. What an activity asks
// of the system for a result (a permission, the screen-capture consent, a photo from the camera
// or the gallery) is shown as the system's screen over it, one at a time, until the user answers;
// the answer goes back through OnRequestPermissionsResult / OnActivityResult before it resumes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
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
        SystemRequest request;

        /// <summary>A request for the system's screen: a permission request, or an intent started for a result.</summary>
        sealed class SystemRequest
        {
            public Activity Caller;
            public int RequestCode;
            public string[] Permissions;
            public Intent Intent;
            public string Text;
        }

        const string ScreenCapture = "android.media.projection.action.SCREEN_CAPTURE";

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

        /// <summary>What the system's screen shown over the app asks, with the answers it takes (null when none is shown).</summary>
        public string SystemScreen
        {
            get { return request?.Text; }
        }

        /// <summary>The app's name as the system shows it: its launcher activity's label.</summary>
        string Label
        {
            get { return Launcher?.GetCustomAttribute<ActivityAttribute>()?.Label; }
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

        /// <summary>The system's screens answer the screen-capture consent, the camera and the gallery.</summary>
        string Asked(Intent intent)
        {
            switch (intent.Action)
            {
                case ScreenCapture:
                    return "screen capture: " + Label + " will capture everything shown on the screen" + System.Environment.NewLine + "allow / deny";
                case MediaStore.ActionImageCapture:
                    return "camera: take a photo" + System.Environment.NewLine + "pick <file path> / back";
                case Intent.ActionPick:
                    return "gallery: choose " + intent.Type + System.Environment.NewLine + "pick <file path> / back";
                default:
                    return null;
            }
        }

        public override ComponentName ResolveActivity(Intent intent)
        {
            var name = intent.Component?.ClassName;
            if (name != null)
            {
                return AppTypes().Any(t => t.FullName == name && typeof(Activity).IsAssignableFrom(t)) ? intent.Component : null;
            }
            return Asked(intent) == null ? null : new ComponentName("android", intent.Action);
        }

        /// <summary>The camera is the 'pick' answer to the camera's screen.</summary>
        public override bool HasSystemFeature(string name)
        {
            return name == PackageManager.FeatureCameraAny;
        }

        public override void ExecStartActivityForResult(Activity who, Intent intent, int requestCode)
        {
            var asked = Asked(intent);
            if (asked == null)
            {
                throw new ActivityNotFoundException("No activity answers " + (intent.Action ?? intent.Component?.ClassName) + ".");
            }
            Show(new SystemRequest { Caller = who, RequestCode = requestCode, Intent = intent, Text = asked }, intent.Action == ScreenCapture);
        }

        public override void ExecRequestPermissions(Activity who, string[] permissions, int requestCode)
        {
            var text = "permission: allow " + Label + " to use " + string.Join(", ", permissions) + "?" + System.Environment.NewLine + "allow / deny";
            Show(new SystemRequest { Caller = who, RequestCode = requestCode, Permissions = permissions, Text = text }, true);
        }

        /// <summary>
        /// A dialog (a permission, the consent) pauses the caller, another app's screen (camera,
        /// gallery) stops it, after its current work. While one is shown another request is
        /// answered at once as cancelled, as Android answers a second permission request.
        /// </summary>
        void Show(SystemRequest asked, bool dialog)
        {
            if (request != null)
            {
                Log.Write("a system screen is shown already: the request is cancelled");
                main.Post(() => Cancel(asked));
                return;
            }
            request = asked;
            main.Post(() =>
            {
                if (states[asked.Caller] == State.Resumed)
                {
                    Move(asked.Caller, dialog ? State.Paused : State.Stopped);
                }
            });
        }

        void Cancel(SystemRequest asked)
        {
            if (asked.Permissions != null)
            {
                CallActivityOnRequestPermissionsResult(asked.Caller, asked.RequestCode, new string[0], new Permission[0]);
            }
            else
            {
                CallActivityOnActivityResult(asked.Caller, asked.RequestCode, Result.Canceled, null);
            }
        }

        /// <summary>
        /// The user's answer to the system's screen: allow / deny for a permission or the consent,
        /// pick a file for the camera (written to the output its intent names) or the gallery, back
        /// to cancel. False when no system screen is shown.
        /// </summary>
        public bool Answer(string verb, string rest)
        {
            var asked = request;
            if (asked == null)
            {
                return false;
            }
            Action answer;
            if (verb == "back")
            {
                answer = () => Cancel(asked);
            }
            else if (asked.Permissions != null && (verb == "allow" || verb == "deny"))
            {
                var granted = verb == "allow" ? Permission.Granted : Permission.Denied;
                answer = () => CallActivityOnRequestPermissionsResult(asked.Caller, asked.RequestCode, asked.Permissions, asked.Permissions.Select(p => granted).ToArray());
            }
            else if (asked.Intent?.Action == ScreenCapture && (verb == "allow" || verb == "deny"))
            {
                answer = () => CallActivityOnActivityResult(asked.Caller, asked.RequestCode, verb == "allow" ? Result.Ok : Result.Canceled, verb == "allow" ? new Intent() : null);
            }
            else if (asked.Intent != null && asked.Intent.Action != ScreenCapture && verb == "pick" && File.Exists(rest))
            {
                var file = new Java.IO.File(Path.GetFullPath(rest));
                var output = asked.Intent.GetParcelableExtra(MediaStore.ExtraOutput) as Android.Net.Uri;
                if (output != null)
                {
                    File.Copy(file.Path, output.Path, true);
                }
                answer = () => CallActivityOnActivityResult(asked.Caller, asked.RequestCode, Result.Ok, output != null ? null : new Intent().SetData(Android.Net.Uri.FromFile(file)));
            }
            else
            {
                Log.Write(verb + ": the system's screen takes " + asked.Text.Split(System.Environment.NewLine).Last() + (verb == "pick" && !File.Exists(rest) ? " (no file '" + rest + "')" : ""));
                return true;
            }
            request = null;
            // As Android: a stopped caller restarts and starts, hears the answer, then resumes.
            if (states[asked.Caller] == State.Stopped)
            {
                Move(asked.Caller, State.Started);
            }
            answer();
            if (asked.Caller == Current && states[asked.Caller] != State.Destroyed)
            {
                Move(asked.Caller, State.Resumed);
            }
            return true;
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
