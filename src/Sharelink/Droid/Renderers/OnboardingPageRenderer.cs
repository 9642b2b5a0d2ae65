/*
 * Gives the onboarding page a black status bar on Android. When the renderer first attaches to a
 * page, the current activity's window clears the translucent-status flag and adds the flag for
 * drawing system bar backgrounds. SetStatusBarColor depends on both changes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;



using Plugin.CurrentActivity;

using Android.Content;
using Android.Support.V4;
using Android.Support.V4.View;
using Android.Views;
using Android.App;
using Android.Graphics;

using Android.Content.PM;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Sharelink.Infrastructure.Views.Onboarding.OnboardingPage), typeof(Sharelink.Droid.Renderers.OnboardingPageRenderer))]

namespace Sharelink.Droid.Renderers
{
    public class OnboardingPageRenderer : PageRenderer
    {

        public OnboardingPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Page> e)
        {
            base.OnElementChanged(e);
            // Skips replacements of one page element by another and detaches, so the window is
            // changed once per renderer.
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            try
            {
                // An exception from reaching the activity window or changing it is caught, leaving
                // the status bar unchanged.
                var window = CrossCurrentActivity.Current.Activity.Window;
                window.ClearFlags(Android.Views.WindowManagerFlags.TranslucentStatus);
                window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
                window.SetStatusBarColor(Android.Graphics.Color.Black);
            }
            catch (Exception ex)
            {

            }

        }
    }
}
