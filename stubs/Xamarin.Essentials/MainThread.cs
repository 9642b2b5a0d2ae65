// Stand-in for Xamarin.Essentials: MainThread, over the Android main looper.
using System;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static bool IsMainThread
        {
            get { return Looper.MyLooper() == Looper.MainLooper; }
        }

        /// <summary>Runs at once on the main thread, else posts to the main looper.</summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
                return;
            }
            var looper = Looper.MainLooper;
            if (looper == null)
            {
                throw new InvalidOperationException("There is no main thread: the host must call Looper.PrepareMainLooper() and Looper.Loop().");
            }
            new Handler(looper).Post(action);
        }
    }
}
