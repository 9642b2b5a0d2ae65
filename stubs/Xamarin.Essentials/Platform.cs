// Stand-in for Xamarin.Essentials: Platform.Init, which keeps the app's Application.
namespace Xamarin.Essentials
{
    public static class Platform
    {
        internal static Android.App.Application Application { get; private set; }

        public static void Init(Android.App.Application application)
        {
            Application = application;
        }
    }
}
