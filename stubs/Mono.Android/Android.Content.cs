// Stand-in for Mono.Android: Android.Content (Context, Intent, ComponentName, BroadcastReceiver,
// ActivityFlags, TrimMemory, ActivityNotFoundException), Android.Content.PM (the package manager
// with the runtime permissions granted) and Android.Content.Res.
using System;
using System.IO;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    /// <summary>
    /// The app's context. Package name and version come from the assembly of the app's
    /// Application class; files live under the user's local application data.
    /// </summary>
    public class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string MediaProjectionService = "media_projection";
        public const string NotificationService = "notification";
        public const string WindowService = "window";

        static readonly Resources resources = new Resources();
        static readonly AssetManager assets = new AssetManager();
        static readonly PackageManager packageManager = new PackageManager();

        public Context()
        {
        }

        public Context(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Resources Resources
        {
            get { return resources; }
        }

        public AssetManager Assets
        {
            get { return assets; }
        }

        public PackageManager PackageManager
        {
            get { return packageManager; }
        }

        public Context ApplicationContext
        {
            get { return Android.App.Application.Context ?? this; }
        }

        public string PackageName
        {
            get { return PackageManager.AppAssembly.GetName().Name; }
        }

        public Java.IO.File FilesDir
        {
            get
            {
                var path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), PackageName, "files");
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }

        /// <summary>The app's storage folder of the given kind on the shared storage (Android/data/package/files/kind).</summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            // Android creates this folder when needed, but this stub only builds the path, so the
            // folder may not exist.
            return new Java.IO.File(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "Android", "data", PackageName, "files", type ?? ""));
        }

        public Permission CheckSelfPermission(string permission)
        {
            return PackageManager.CheckPermission(permission, PackageName);
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService:
                    return new Android.Net.ConnectivityManager();
                case NotificationService:
                    return new Android.App.NotificationManager();
                case MediaProjectionService:
                    return new Android.Media.Projection.MediaProjectionManager();
                case WindowService:
                    return new Android.Views.WindowManager();
                default:
                    return null;
            }
        }

        /// <summary>Handed to the system (Instrumentation.ExecStartActivity): a host starts the activity.</summary>
        public void StartActivity(Intent intent)
        {
            // If no Instrumentation is current, the intent is dropped without any error. Android
            // instead throws ActivityNotFoundException when no activity answers the intent.
            Android.App.Instrumentation.Current?.ExecStartActivity(this, intent);
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }
    }

    /// <summary>A package and a class name (the .NET full name, as Java.Lang.Class.Name gives it here).</summary>
    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }

        public string ClassName { get; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver()
        {
        }

        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>No activity answers the intent started.</summary>
    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
    }

    public enum TrimMemory
    {
        RunningModerate = 5,
        RunningLow = 10,
        RunningCritical = 15,
        UiHidden = 20,
        Background = 40,
        Moderate = 60,
        Complete = 80,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        Bundle extras;
        string action;
        string type;
        ActivityFlags flags;
        ComponentName component;
        Android.Net.Uri data;

        public Intent()
        {
        }

        public Intent(string action)
        {
            this.action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            // A null context gives a null package name here. Android's constructor reads the
            // context's package name and fails on null.
            component = new ComponentName(packageContext?.PackageName, type.FullName);
        }

        /// <summary>The activity class an explicit intent names (null for an action).</summary>
        public ComponentName Component
        {
            get { return component; }
        }

        public string Action
        {
            get { return action; }
        }

        public string Type
        {
            get { return type; }
        }

        public ActivityFlags Flags
        {
            get { return flags; }
        }

        public Bundle Extras
        {
            get { return extras; }
        }

        public Android.Net.Uri Data
        {
            get { return data; }
        }

        public Intent SetData(Android.Net.Uri data)
        {
            this.data = data;
            return this;
        }

        public Java.Lang.Object GetParcelableExtra(string name)
        {
            return extras?.GetParcelable(name);
        }

        /// <summary>The activity that would answer this intent (the system, a host, tells), null if none.</summary>
        public ComponentName ResolveActivity(PackageManager pm)
        {
            // The package manager argument is ignored, and only the current Instrumentation
            // answers. If none is current, the result is null.
            return Android.App.Instrumentation.Current?.ResolveActivity(this);
        }

        Bundle EnsureExtras()
        {
            return extras ?? (extras = new Bundle());
        }

        public Intent PutExtra(string name, string value)
        {
            EnsureExtras().Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            EnsureExtras().Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            EnsureExtras().Put(name, value);
            return this;
        }

        public Intent PutExtras(Bundle bundle)
        {
            EnsureExtras().PutAll(bundle);
            return this;
        }

        public Intent SetAction(string action)
        {
            this.action = action;
            return this;
        }

        public Intent SetType(string type)
        {
            this.type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            this.flags |= flags;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.EnsureExtras().Put(ExtraIntent, target);
            chooser.EnsureExtras().Put(ExtraTitle, title);
            return chooser;
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    public enum LaunchMode
    {
        SingleTask = 2,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 0x1,
        MetaData = 0x80,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }

        public int VersionCode { get; set; }
    }

    /// <summary>
    /// The app's package is the assembly of its Application class (else the entry assembly). The
    /// runtime permissions the user granted stay granted while the process runs.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureCameraAny = "android.hardware.camera.any";

        readonly System.Collections.Generic.HashSet<string> granted = new System.Collections.Generic.HashSet<string>();

        internal static System.Reflection.Assembly AppAssembly
        {
            get
            {
                var app = Android.App.Application.Context;
                return app != null ? app.GetType().Assembly : System.Reflection.Assembly.GetEntryAssembly();
            }
        }

        /// <summary>VersionName is the assembly's major.minor.build, VersionCode its revision.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // The package name and flags are ignored, so any name gets this app's info. Android
            // throws NameNotFoundException for an unknown package. For example, version 2.5 has
            // Build and Revision of -1, which Math.Max turns into VersionName "2.5.0" and
            // VersionCode 0.
            var version = AppAssembly.GetName().Version ?? new Version(1, 0, 0, 0);
            return new PackageInfo
            {
                VersionName = version.Major + "." + version.Minor + "." + Math.Max(0, version.Build),
                VersionCode = Math.Max(0, version.Revision),
            };
        }

        public bool HasSystemFeature(string name)
        {
            // This is false whenever no Instrumentation is current, whereas Android reports the
            // device's real features.
            return Android.App.Instrumentation.Current?.HasSystemFeature(name) == true;
        }

        public Permission CheckPermission(string permName, string pkgName)
        {
            lock (granted)
            {
                // The package name is ignored, and every permission reads as Denied until Grant
                // has recorded it. On Android, manifest permissions that need no run-time request
                // are granted at install.
                return granted.Contains(permName) ? Permission.Granted : Permission.Denied;
            }
        }

        internal void Grant(string[] permissions, Permission[] grantResults)
        {
            lock (granted)
            {
                for (int i = 0; i < permissions.Length && i < grantResults.Length; i++)
                {
                    if (grantResults[i] == Permission.Granted)
                    {
                        granted.Add(permissions[i]);
                    }
                }
            }
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// Raw resources are the files of the Resources/raw and Resources/drawable folders next to the
    /// app's assembly (AppContext.BaseDirectory), found by the name and kind that the app's
    /// Resource class gives the id.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        static readonly Android.Util.DisplayMetrics displayMetrics = DefaultDisplayMetrics();

        static Android.Util.DisplayMetrics DefaultDisplayMetrics()
        {
            var metrics = new Android.Util.DisplayMetrics();
            new Android.Views.Display().GetMetrics(metrics);
            return metrics;
        }

        public Android.Util.DisplayMetrics DisplayMetrics
        {
            get { return displayMetrics; }
        }

        public Stream OpenRawResource(int id)
        {
            string kind;
            var name = FindResourceName(id, out kind);
            if (name == null)
            {
                // Android throws Resources.NotFoundException for an unknown id. This stub throws
                // FileNotFoundException, both here and below when no file matches.
                throw new FileNotFoundException("No resource has the id 0x" + id.ToString("x8") + ".");
            }
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", kind.ToLowerInvariant());
            if (Directory.Exists(folder))
            {
                foreach (var file in Directory.GetFiles(folder))
                {
                    if (Path.GetFileNameWithoutExtension(file) == name)
                    {
                        return File.OpenRead(file);
                    }
                }
            }
            throw new FileNotFoundException("The raw resource '" + name + "' is not in " + folder + ".");
        }

        /// <summary>
        /// Looks in the nested Raw and Drawable classes of the app's Resource class (in the app's
        /// assembly, then the entry assembly) for the int field whose value is the id.
        /// </summary>
        static string FindResourceName(int id, out string kind)
        {
            kind = null;
            var assemblies = new[] { PackageManager.AppAssembly, System.Reflection.Assembly.GetEntryAssembly() };
            foreach (var assembly in assemblies)
            {
                if (assembly == null)
                {
                    continue;
                }
                foreach (var type in assembly.GetTypes())
                {
                    if (type.Name != "Resource")
                    {
                        continue;
                    }
                    foreach (var nestedName in new[] { "Raw", "Drawable" })
                    {
                        var nested = type.GetNestedType(nestedName);
                        if (nested == null)
                        {
                            continue;
                        }
                        foreach (var field in nested.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                        {
                            if (field.FieldType == typeof(int) && (int)field.GetValue(null) == id)
                            {
                                kind = nestedName;
                                return field.Name;
                            }
                        }
                    }
                }
            }
            return null;
        }
    }

    /// <summary>Assets are the files of an Assets folder next to the app's assembly.</summary>
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
        }
    }
}
