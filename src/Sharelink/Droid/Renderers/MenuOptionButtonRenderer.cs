/*
 * Renders a MenuOptionButton with the shared SharelinkButtonRenderer setup, then adds press
 * feedback that tints the native button grey while it is touched. After the base setup it paints a
 * fill and an outline into a bitmap of the requested size, using its own drawing methods rather
 * than the base class's virtual ones. The base class's touch handler and this class's handler are
 * both attached, the base one first, and both run on each touch.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Sharelink.Infrastructure.Views.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Sharelink.Infrastructure.Views.Controls.MenuOptionButton), typeof(Sharelink.Droid.Renderers.MenuOptionButtonRenderer))]

namespace Sharelink.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    public class MenuOptionButtonRenderer : SharelinkButtonRenderer
    {
        public MenuOptionButtonRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            // The base method sets both references; when it could not, there is nothing to draw or
            // subscribe.
            if (this.Droid_Button == null || XF_Button == null)
                return;
            int width = (int)XF_Button.WidthRequest; //width of Control
            int height = (int)XF_Button.HeightRequest; //height of Control

            // Unset size requests are -1, so drawing needs both sizes set.
            if (width > 0 && height > 0)
            {
                using (Canvas canvas = new Canvas(Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888)))
                {
                    DrawBackground(canvas, width, height, false);
                    DrawOutline2(canvas, width, height);
                }
            }
            // Removing before adding keeps a single subscription across repeated element changes;
            // a detach only removes it.
            this.Droid_Button.Touch -= OnMenuTouched;
            if (e.NewElement != null)
                this.Droid_Button.Touch += OnMenuTouched;
        }
        // This handler gives press feedback. While the finger is down the button shows
        // translucent grey (alpha 50 of 255), and lifting it or cancelling the gesture sets
        // the background back to transparent.
        private void OnMenuTouched(object sender, Android.Views.View.TouchEventArgs args)
        {
            if(args.Event.Action == MotionEventActions.Down)
            {
                this.Droid_Button.SetBackgroundColor(Xamarin.Forms.Color.FromRgba(120, 120, 120, 50).ToAndroid());
            }
            else if(args.Event.Action == MotionEventActions.Up || args.Event.Action == MotionEventActions.Cancel)
            {
                this.Droid_Button.SetBackgroundColor(Xamarin.Forms.Color.Transparent.ToAndroid());
            }
            // Leaving Handled false lets the native button go on to process the touch, including
            // its click.
            args.Handled = false;
        }
        private void DrawBackground(Canvas canvas, int width, int height, bool pressed)
        {
            var paint = new Android.Graphics.Paint { AntiAlias = true };
            var path = new Path();
            // CornerRadius is in dp and converted to pixels for the path.
            float cornerRadius = this.Context.ToPixels(this.Element.CornerRadius);
            path.AddRoundRect(new Android.Graphics.RectF(0, 0, width, height), cornerRadius, cornerRadius, Path.Direction.Cw);
            paint.Color = pressed ? this.Element.BackgroundColor.AddLuminosity(-0.1).ToAndroid() : this.Element.BackgroundColor.ToAndroid();
            paint.Color = pressed ? Xamarin.Forms.Color.Red.ToAndroid() : Xamarin.Forms.Color.Green.ToAndroid();
            paint.Color = Xamarin.Forms.Color.Pink.ToAndroid();
            paint.SetStyle(Android.Graphics.Paint.Style.Fill);
            canvas.DrawPath(path, paint);

        }

        private void DrawOutline2(Canvas canvas, int width, int height)
        {
            if (this.XF_Button == null)
                this.XF_Button = Element as SharelinkButtonBase;

            if (XF_Button == null) return;

            // A zero or negative border width draws no outline.
            if (this.XF_Button.BorderWidth <= 0) return;

            using (Android.Graphics.Paint paint = new Android.Graphics.Paint() { AntiAlias = true })
            using (Android.Graphics.Path path = new Android.Graphics.Path())
            {
                // At density 3 a BorderWidth of 2 gives a 6 px stroke and a 3 px inset, and a
                // CornerRadius of 10 becomes 30 - 3 = 27 px, floored at 0.
                var newStrokeWidth = this.Context.ToPixels(this.XF_Button.BorderWidth);
                var borderInset = newStrokeWidth / 2;
                float cornerRadius = Math.Max(this.Context.ToPixels((double)this.XF_Button.CornerRadius) - borderInset, 0); //adjust corner radius as the stroke line is in center
                path.AddRoundRect(new Android.Graphics.RectF(borderInset, borderInset, width - borderInset, height - borderInset), cornerRadius, cornerRadius, Path.Direction.Cw);
                paint.StrokeWidth = newStrokeWidth;
                paint.SetStyle(Android.Graphics.Paint.Style.Stroke);
                paint.Color = this.XF_Button.BorderColor.ToAndroid();
                canvas.DrawPath(path, paint);
            }
        }
    }
}
