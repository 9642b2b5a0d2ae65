/*
 * Shows a long Android toast on the main thread, using the current activity as context or the
 * application context when none is tracked.
 */
using Android.Widget;
using Plugin.CurrentActivity;
using Sharelink.Data.Abstractions;
using Xamarin.Forms;

namespace Sharelink.Droid
{
    public class Toaster : IToast
    {
        public void SendToast(string message)
        {
            // The context is taken when SendToast is called, not when the posted action runs on
            // the main thread.
            var context = CrossCurrentActivity.Current.Activity ?? Android.App.Application.Context;
            Device.BeginInvokeOnMainThread(() =>
            {
                Toast.MakeText(context, message, ToastLength.Long).Show();
            });
        }
    }
}
