/*
 * Renders NoFlickerImageView on Android with its own ImageView and bitmap loading, and reports
 * taps to the element as fractions of the view's size. A source change does not go to the base
 * renderer. Instead, the new bitmap is loaded through the Forms image source handlers and set on
 * the view only once ready, so the previous image stays visible meanwhile. A version counter lets
 * only the latest of overlapping loads update the view and the element's loading flag.
 */
using Android.Content;
using Android.Runtime;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System;
using System.ComponentModel;

using Android.Graphics;

using System.Threading.Tasks;

using Android.Graphics.Drawables;


[assembly: Xamarin.Forms.ExportRenderer(typeof(Sharelink.Infrastructure.Views.Controls.NoFlickerImageView), typeof(Sharelink.Droid.Renderers.NoFlickerImageViewRenderer))]

namespace Sharelink.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    public class NoFlickerImageViewRenderer : ImageRenderer
    {
        /// <summary>
        /// Incremented by each load. A load whose number is no longer current discards its bitmap
        /// and leaves the loading flag alone.
        /// </summary>
        private int _loadVersion;

        public NoFlickerImageViewRenderer(Context context) : base(context)
        {
        }

        protected override async void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {                
                // Created only when the base has not set a native control. The first bitmap is
                // then loaded right away if an element is attached.
                SetNativeControl(new global::Android.Widget.ImageView(Context));
                if (Element != null)
                {
                    await TryUpdateBitmap();
                }
            }

            if (Control != null)
            {
                // Removing before adding keeps a single subscription when this runs more than
                // once.
                Control.Touch -= OnTouched;
                Control.Touch += OnTouched;
            }
        }

        /// <summary>
        /// Forms' tap recognizer gives no point, so the tap is read here: where the finger lifts,
        /// as fractions of the image view's size.
        /// </summary>
        private void OnTouched(object sender, Android.Views.View.TouchEventArgs args)
        {
            // Only the finger-up event counts, and the size check avoids dividing by zero before
            // layout. A lift at x 150 in a 300-pixel-wide view gives 0.5.
            if (args.Event.Action == Android.Views.MotionEventActions.Up && Control.Width > 0 && Control.Height > 0)
            {
                (Element as Sharelink.Infrastructure.Views.Controls.NoFlickerImageView)?.OnTapped(
                    (double)args.Event.GetX() / Control.Width, (double)args.Event.GetY() / Control.Height);
            }
        }

        protected override async void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Source changes bypass the base renderer, keeping the old bitmap on screen until
                // the new one is ready. A null element or source falls back to base handling.
                if (e.PropertyName == Image.SourceProperty.PropertyName)
                {
                    if (Element == null || Element.Source == null)
                    {
                        base.OnElementPropertyChanged(sender, e);
                        return;
                    }
                    await this.TryUpdateBitmap();
                }
                else
                {
                    base.OnElementPropertyChanged(sender, e);
                }
            }
            catch (System.Exception)
            {

            }
        }

        private async Task TryUpdateBitmap()
        {
            // Example: loads 1 and 2 overlap and load 1 finishes first. Since 1 no longer matches
            // 2, its bitmap is dropped and the loading flag stays set until load 2 ends.
            var version = ++_loadVersion;
            try
            {
                ((IImageController)Element)?.SetIsLoading(true);
                
                var clone = await AndroidImageHelper.GetBitmapFromImageSourceAsync(Element.Source, Context);

                // A newer load has started; its result takes precedence.
                if (version != _loadVersion)
                {
                    return;
                }

                if (Control != null)
                {
                    // FitCenter scales the bitmap to fit inside the view while keeping its aspect
                    // ratio.
                    Control.SetScaleType(global::Android.Widget.ImageView.ScaleType.FitCenter);
                    Control.SetImageBitmap(clone);
                }               

                return;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Checked again here so a stale load, whether it failed or not, never clears the
                // flag set by a newer one.
                if (version == _loadVersion)
                {
                    ((IImageController)Element)?.SetIsLoading(false);
                }
            }
           
        }

        
    }

    class AndroidImageHelper
    {
        /// <summary>
        /// Maps URI, file and stream sources to the matching Forms loader. Any other source type
        /// yields null.
        /// </summary>
        static IImageSourceHandler GetHandler(ImageSource source)
        {
            IImageSourceHandler returnValue = null;
            if (source is UriImageSource)
            {
                returnValue = new ImageLoaderSourceHandler();
            }
            else if (source is FileImageSource)
            {
                returnValue = new FileImageSourceHandler();
            }
            else if (source is StreamImageSource)
            {
                returnValue = new StreamImagesourceHandler();
            }
            return returnValue;
        }

        public static async Task<global::Android.Graphics.Bitmap> GetBitmapFromImageSourceAsync(ImageSource source, Android.Content.Context context)
        {
            // A null handler or a failing load both end in the catch, so the result is a null
            // bitmap rather than an exception.
            var handler = GetHandler(source);

            global::Android.Graphics.Bitmap returnValue = null;

            try
            {
                returnValue = await handler.LoadImageAsync(source, context);
            }
            catch (Exception)
            {

            }

            return returnValue;
        }



    }
}
