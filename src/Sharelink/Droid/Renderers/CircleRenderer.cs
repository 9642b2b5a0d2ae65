/*
 * Draws a Circle element on Android as one anti-aliased rounded rectangle in its background
 * colour, scaling CornerRadius from element units to canvas pixels; a CornerRadius change triggers
 * a redraw.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Sharelink.Infrastructure.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Sharelink.Infrastructure.Views.Controls.Circle), typeof(Sharelink.Droid.Renderers.CircleRenderer))]

namespace Sharelink.Droid.Renderers
{
    class CircleRenderer : BoxRenderer
    {
        public CircleRenderer(Android.Content.Context context) : base(context)
        {
        }
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<BoxView> e)
        {
            base.OnElementChanged(e);

            // Enables drawing for this view, so Invalidate leads to a Draw call.
            SetWillNotDraw(false);
            Invalidate();   //  Calls OnDraw
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Circle.CornerRadiusProperty.PropertyName)
            {
                Invalidate();
            }
        }

        public override void Draw(Canvas canvas)
        {
            Circle circle = this.Element as Circle;
            Android.Graphics.Rect rect = new Android.Graphics.Rect();
            Paint paint = new Paint
            {
                Color = circle.BackgroundColor.ToAndroid(),
                AntiAlias = true
            };
            GetDrawingRect(rect);

            // Scales by canvas pixels per element unit: a 120 px wide rect, a Width of 40 and a
            // CornerRadius of 20 give 3 × 20 = 60 px.
            float cornerRadius = (float)(rect.Width() / circle.Width * circle.CornerRadius);

            canvas.DrawRoundRect(new RectF(rect), cornerRadius, cornerRadius, paint);
        }
    }
}
