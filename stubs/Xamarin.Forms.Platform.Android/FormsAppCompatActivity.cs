// Stand-in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity, the activity that hosts a
// Xamarin.Forms application (LoadApplication makes it Application.Current).
using Android.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            if (application == null)
            {
                throw new System.ArgumentNullException(nameof(application));
            }
            Xamarin.Forms.Application.Current = application;
        }
    }
}
