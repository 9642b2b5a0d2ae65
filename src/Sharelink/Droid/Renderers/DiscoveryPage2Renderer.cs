/*
 * Sets the current activity's status bar to navy when a DiscoveryPage2 is first attached, getting
 * the window through CrossCurrentActivity.
 */
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Infrastructure.Views.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Sharelink.Infrastructure.Views.DiscoveryPage2), typeof(Sharelink.Droid.Renderers.DiscoveryPage2Renderer))]

namespace Sharelink.Droid.Renderers
{
    public class DiscoveryPage2Renderer : Xamarin.Forms.Platform.Android.PageRenderer
    {

        public DiscoveryPage2Renderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            //fix black / grey status bar
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            // Only a first attach, with no previous element, reaches this point; any exception is
            // swallowed and the status bar stays as it was.
            try
            {
                var window = global::Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Window;
                // The window paints the status bar colour only with translucency cleared and
                // DrawsSystemBarBackgrounds set, so both flags change first.
                window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                window.SetStatusBarColor(Android.Graphics.Color.Navy);
            }
            catch (Exception)
            {
            }
        }
    }
}
