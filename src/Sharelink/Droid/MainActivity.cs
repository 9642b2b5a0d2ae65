/*
 * Hosts the Xamarin.Forms app as the single Android activity. OnCreate first wires a dependency
 * container and the app resource callbacks, then sets up logging, global exception routing, the
 * popup and Forms libraries and window flags, and finally loads SharelinkApp, with
 * Locator.Current.IsXamarinFormsAppLoading raised for that span. Raw resources are read lazily and
 * cached in static fields, so they are loaded once per process and shared by every instance of
 * this activity. Activity results are rebroadcast through CrossMessaging, and permission results
 * are handed to PermissionsImplementation.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using System.Threading.Tasks;
using Sharelink.Data.Abstractions;
using Xamarin.Forms;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Plugin;
using Sharelink.Plugin.Utility;
using Rg.Plugins.Popup;
using Android.Widget;
using Android.Content;
using Android.Views;
using System;
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Lanterex.Platform.Messaging;
using Lanterex.IOC;
using Xamarin.Forms.Platform.Android;

namespace Sharelink.Droid
{
    /// <summary>
    /// SingleTask launch mode reuses one instance, and declaring Orientation and ScreenSize config
    /// changes keeps rotation or resize from recreating it, so OnCreate does not rerun for those.
    /// </summary>
    [Activity(Label = "ShareLink Pro", Icon = "@drawable/icon", Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Assigned only in SetIoc, and only on the pass where the resolver was not yet set.
        /// </summary>
        i_a01 appResourceHandler;
        /// <summary>
        /// Static cache built by GetAppResource; stays null until first requested, then lives for
        /// the process.
        /// </summary>
        static AppResource res;
        static byte[] icon_res;

        public override void OnLowMemory()
        {
            base.OnLowMemory();
        }

        /// <summary>
        /// Forces a full blocking collection of all generations for every trim level before the
        /// base handling runs.
        /// </summary>
        public override void OnTrimMemory([GeneratedEnum] Android.Content.TrimMemory level)
        {
            System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Forced);
            base.OnTrimMemory(level);
        }

        SlpExceptionHandler _customExceptionHandler;

        /// <summary>
        /// SetIoc runs before base.OnCreate and LoadApplication, so the resolver and resource
        /// callbacks exist before any Forms code can ask for them.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            this.SetIoc();
            Locator.Current.IsXamarinFormsAppLoading = true;
            base.OnCreate(bundle);
            // OnCreate already runs on the UI thread, and Android runs such an action immediately
            // in that case, so logging is set up before the next step.
            this.RunOnUiThread(() =>
            {
                LoggingHandlerThread.Initialize();
            });
            // The handler is captured before either event is subscribed, so neither event handler
            // can see this field still null.
            _customExceptionHandler = SlpExceptionHandler.ExceptionHandler;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            Rg.Plugins.Popup.Popup.Init(this, bundle);

            // These layout resources must be set before LoadApplication builds the Forms pages
            // that use the tab bar and toolbar.
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

            Xamarin.Forms.Forms.Init(this, bundle);

            // Resize the layout when the soft keyboard opens
            this.Window.SetSoftInputMode(Android.Views.SoftInput.AdjustResize);

            // Hide System UI
            this.Window.AddFlags(Android.Views.WindowManagerFlags.KeepScreenOn);
            this.Window.AddFlags(Android.Views.WindowManagerFlags.Fullscreen);

            LoadApplication(new SharelinkApp());

            // Needs Xamarin.Forms.Application.Current, which only exists once LoadApplication has
            // run.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(), Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);

            // Cleared only when startup finishes; if anything above throws, the flag stays true.
            Locator.Current.IsXamarinFormsAppLoading = false;
        }

        protected override void OnDestroy()
        {
            // Disposes the shared debug logger; MainApplication.OnTerminate disposes the same
            // logger too.
            Sharelink.Plugin.Utility.CrossUtility.Current.DebugLogger.Dispose();
            base.OnDestroy();
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            _customExceptionHandler.OnException(sender, e.Exception);
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so if it is not an Exception the handler
            // receives null.
            var exception = e.ExceptionObject as System.Exception;

            _customExceptionHandler.OnException(sender, exception);
        }

        /// <summary>
        /// Base is not called; the tuple holds data, resultCode, requestCode in that order, and
        /// subscribers must listen for exactly Tuple&lt;Intent, Result, int&gt; to receive it.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
            CrossMessaging.Current.Send<Tuple<Intent, Result, int>>(new Tuple<Intent, Result, int>(data, resultCode, requestCode));
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        /// <summary>
        /// Empty and without a base call, so the back button neither pops pages nor finishes the
        /// activity.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        /// <summary>
        /// The first call reads the raw icon drawable into bytes and stores it statically; later
        /// calls return the same array.
        /// </summary>
        byte[] GetAppIconResource()
        {
            if (MainActivity.icon_res == null)
            {
                MainActivity.icon_res = Resources.OpenRawResource(Resource.Drawable.icon).ToArray();
                return MainActivity.icon_res;
            }
            else
            {
                return MainActivity.icon_res;
            }
        }
        /// <summary>
        /// Built once per process: the ROL bytes go through appResourceHandler.z with true, and
        /// that string plus the LOI bytes form the cached AppResource.
        /// </summary>
        AppResource GetAppResource()
        {
            string userDataResource;
            if (res == null)
            {
                userDataResource = appResourceHandler.z(Resources.OpenRawResource(Resource.Drawable.ROL).ToArray(), true);
                res = new AppResource(Resources.OpenRawResource(Resource.Drawable.LOI).ToArray(), userDataResource);
            }
            return res;
        }

        /// <summary>
        /// Guarded by Resolver.IsSet, so only the first activity instance in a process registers
        /// anything; AppResourceFunc then stays bound to that instance's GetAppResource.
        /// </summary>
        void SetIoc()
        {
            if (!Resolver.IsSet)
            {
                Lanterex.Platform.Utility.CrossUtility.Current.AppResourceFunc = GetAppResource;

                appResourceHandler = new a01(GetAppIconResource);
                var resolverContainer = new SimpleContainer();
                // The container registers itself so resolved code can add further registrations.
                resolverContainer.Register<IDependencyContainer>(_ => resolverContainer);
                resolverContainer.Register<i_a01>(_ => appResourceHandler);
                Resolver.SetResolver(resolverContainer.GetResolver());
                // The same handler instance is given to the message center as to the container.
                Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.SetAppResource(appResourceHandler);
            }
        }
    }
}
