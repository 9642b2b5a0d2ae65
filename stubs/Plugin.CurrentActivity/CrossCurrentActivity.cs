// Stand-in for Plugin.CurrentActivity: CrossCurrentActivity.Current keeps the activity the app
// sets as current (and the Application given to Init).
using Android.App;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        void Init(Application application);
    }

    public static class CrossCurrentActivity
    {
        static readonly ICurrentActivity current = new CurrentActivityImplementation();

        public static ICurrentActivity Current
        {
            get { return current; }
        }

        sealed class CurrentActivityImplementation : ICurrentActivity
        {
            Application application;

            public Activity Activity { get; set; }

            public void Init(Application application)
            {
                this.application = application;
            }
        }
    }
}
