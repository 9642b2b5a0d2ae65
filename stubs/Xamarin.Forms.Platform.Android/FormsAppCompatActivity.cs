// Stand-in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity, the activity that hosts a
// Xamarin.Forms application (LoadApplication makes it Application.Current). Its lifecycle drives the
// application's as Forms does: the first start sends Start, a stop Sleep, a restart Resume; back
// goes to the top page (the last modal page, else the main page) before the activity's own.
using System.Linq;
using Android.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Xamarin.Forms.Application application;
        bool started;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            if (application == null)
            {
                throw new System.ArgumentNullException(nameof(application));
            }
            Xamarin.Forms.Application.Current = application;
            this.application = application;
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started && application != null)
            {
                started = true;
                application.SendStart();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            application?.SendResume();
        }

        public override void OnBackPressed()
        {
            var top = application?.NavigationProxy.ModalStack.LastOrDefault() ?? application?.MainPage;
            if (top != null && top.SendBackButtonPressed())
            {
                return;
            }
            base.OnBackPressed();
        }
    }
}
