// Stand-in for Rg.Plugins.Popup: Popup.Init, called by the activity before Forms.Init. Nothing is
// drawn here, so there is no popup layer to set up; the activity is only kept.
using Android.App;
using Android.OS;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        internal static Activity Activity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            Activity = activity;
        }
    }
}
