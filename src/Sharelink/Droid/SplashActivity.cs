using Android.App;
using Android.OS;

namespace Sharelink.Droid
{
    /// <summary>
    /// The launcher activity: it starts MainActivity, which loads the Forms app, and finishes.
    /// </summary>
    [Activity(Label = "ShareLink Pro", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(typeof(MainActivity));
            Finish();
        }
    }
}
