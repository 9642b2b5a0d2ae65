/*
 * Draws the onboarding Dot as a box clipped to a rounded rectangle on Android. When an element is
 * attached, its corner radius is converted to pixels. Each size change rebuilds the clip path from
 * that radius and the view size, and Draw clips the canvas to that path before the base box
 * renders. Property changes that affect the look request a redraw.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Sharelink.Infrastructure.Views.Onboarding;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Sharelink.Infrastructure.Views.Onboarding.Dot), typeof(Sharelink.Droid.Renderers.DotRenderer))]

namespace Sharelink.Droid.Renderers
{
    class DotRenderer : BoxRenderer
    {
        /// <summary>
        /// Corner radius in device pixels. It is set from the element's dip value in
        /// OnElementChanged and read when the clip path is built.
        /// </summary>
        float cornerRadius;
        RectF bounds;
        /// <summary>
        /// Clip path built in OnSizeChanged and used by Draw. It is replaced on every size change.
        /// </summary>
        Path path;

        public DotRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<BoxView> e)
        {
            base.OnElementChanged(e);
            if (Element == null)
            {
                return;
            }

            var view = (Dot)Element;
            // Converts dip to pixels using screen density: a radius of 5 on a density-3 screen
            // gives 15 pixels.
            cornerRadius = TypedValue.ApplyDimension(ComplexUnitType.Dip, (float)view.CornerRadius, Context.Resources.DisplayMetrics);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            // bounds covers the whole view from the origin and is replaced only when the size
            // differs.
            if (w != oldw || h != oldh)
            {
                bounds = new RectF(0, 0, w, h);
            }

            path = new Path();
            path.Reset();
            path.AddRoundRect(this.bounds, this.cornerRadius, this.cornerRadius, Path.Direction.Cw);
            path.Close();
        }

        public override void Draw(Canvas canvas)
        {
            canvas.Save();

            // Clipping before base.Draw keeps the box's fill inside the rounded shape. Save and
            // Restore remove the clip for whatever draws afterwards.
            canvas.ClipPath(path);
            base.Draw(canvas);

            canvas.Restore();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        { 
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Dot.CornerRadiusProperty.PropertyName || e.PropertyName == VisualElement.HeightRequestProperty.PropertyName
                || e.PropertyName == VisualElement.WidthRequestProperty.PropertyName || e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
            {
                this.Invalidate();
            }
        }
    }
}
