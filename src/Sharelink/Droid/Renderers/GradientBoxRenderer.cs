/*
 * Paints a GradientBoxView on Android as a vertical two-colour gradient in a rounded rectangle,
 * with an optional stroked border. UpdateColors caches the first and last gradient steps and the
 * border colour, then requests a redraw. It runs when the element is attached or when the gradient
 * steps, border colour or border width change. DispatchDraw paints the gradient, then the border,
 * then lets the base draw children on top. DrawBorder is virtual so a subclass can replace it.
 */
using Android;
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.ComponentModel;
using System.Linq;
using Sharelink.Infrastructure.Views.Controls;


[assembly: Xamarin.Forms.ExportRenderer(typeof(Sharelink.Infrastructure.Views.Controls.GradientBoxView), typeof(Sharelink.Droid.Renderers.GradientBoxRenderer))]

namespace Sharelink.Droid.Renderers
{
    public class GradientBoxRenderer : BoxRenderer
    {
        protected Xamarin.Forms.Color StartColor { get; set; }
        protected Xamarin.Forms.Color EndColor { get; set; }
        protected Xamarin.Forms.Color BorderColor { get; set; }

        public GradientBoxRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<BoxView> e)
        {
            base.OnElementChanged(e);

            if (Box != null)
            {
                UpdateColors();
            }
        }

        protected void UpdateColors()
        {
            // With no steps, the previously cached colours stay and no redraw is requested.
            if(this.Box.GradientSteps == null)
            {
                return;
            }

            // Only the first and last steps are used, so intermediate steps have no effect. A
            // single step gives the same start and end colour, which is a solid fill.
            StartColor = this.Box.GradientSteps.FirstOrDefault();
            EndColor = this.Box.GradientSteps.LastOrDefault(); 
            BorderColor = this.Box.BorderColor; 
            this.Invalidate();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if(e.PropertyName==GradientBoxView.GradientStepsProperty.PropertyName
                ||e.PropertyName==GradientBoxView.BorderColorProperty.PropertyName
                || e.PropertyName == GradientBoxView.BorderWidthProperty.PropertyName)
            {
                // Border width is read straight from the element at draw time, but its change
                // still comes through here to trigger Invalidate.
                UpdateColors();
            }
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            // Order matters: the border is stroked over the gradient, and base.DispatchDraw then
            // draws any children above both.
            var newCanvas = this.DrawGradient(canvas);
            newCanvas = this.DrawBorder(newCanvas);
            base.DispatchDraw(newCanvas);
        }

        protected Canvas DrawGradient(Canvas canvas)
        {
            var rect = new Android.Graphics.Rect();
            this.GetDrawingRect(rect);
            float r = 0;
            // Scales the corner radius from Forms units to pixels by the ratio of drawn width to
            // element width. A width of 100 drawn as 200 pixels with radius 10 gives 20.
            r = (float)((double)rect.Width() / Box.Width * Box.CornerRadius);
            // The gradient runs from y 0 to the view height at every x, so colour changes only
            // from top to bottom.
            var gradient = new LinearGradient(0, 0, 0, Height, this.StartColor.ToAndroid(), this.EndColor.ToAndroid(), Shader.TileMode.Mirror);
            var gradientPaint = new Paint() { Dither = true };
            gradientPaint.SetShader(gradient);
            canvas.DrawRoundRect(new RectF(rect), r, r, gradientPaint);
            return canvas;
        }

        protected virtual Canvas DrawBorder(Canvas canvas)
        {
            // Skips drawing when there is no border width or the element has no positive size. The
            // width check also keeps the radius ratio below from dividing by zero.
            if (Box.BorderWidth <= 0
                || Box.Width <= 0
                || Box.Height <= 0)
            {
                return canvas;
            }
            var rect = new Android.Graphics.Rect();
            this.GetDrawingRect(rect);
            float r = 0;
            r = (float)((double)rect.Width() / Box.Width * Box.CornerRadius); 
            Paint borderPaint = new Paint {
                AntiAlias = true,
                Color = BorderColor.ToAndroid(),
                StrokeWidth = (float)Box.BorderWidth
            };
            borderPaint.SetStyle(Paint.Style.Stroke);
            canvas.DrawRoundRect(new RectF(rect), r,r,
                     borderPaint);
            return canvas;
        }


        /// <summary>
        /// Null when the element is not a GradientBoxView.
        /// </summary>
        protected GradientBoxView Box => Element as GradientBoxView;
    }
    
}
