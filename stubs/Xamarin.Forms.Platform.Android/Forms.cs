// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, which installs the platform services
// (main thread, timers, named sizes), the device info and the system resources provider that the
// real Xamarin.Forms core needs, and registers the renderers exported with [ExportRenderer].
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices(activity);
            Device.Info = new AndroidDeviceInfo(activity);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            if (!IsInitialized)
            {
                Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            }
            IsInitialized = true;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(System.Type handler, System.Type target) : base(handler, target)
        {
        }
    }
}
