/*
 * Draws a RoundedBox on Android as a filled rounded rectangle in the element's background colour,
 * in place of the base box drawing. Draw converts the corner radius to pixels each time. A new
 * element or a corner radius change requests a redraw.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Sharelink.Infrastructure.Views.Controls;

using System.ComponentModel;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Sharelink.Infrastructure.Views.Controls.RoundedBox), typeof(Sharelink.Droid.Renderers.RoundedBoxRenderer))]

namespace Sharelink.Droid.Renderers
{
    public class RoundedBoxRenderer : BoxRenderer
    {
        public RoundedBoxRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<BoxView> e)
        {
            base.OnElementChanged(e);
            // Views that are flagged not to draw can have their own drawing skipped. Clearing the
            // flag makes Draw run.
            this.SetWillNotDraw(false);
            this.Invalidate();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == RoundedBox.CornerRadiusProperty.PropertyName)
            {
                this.Invalidate();
            }
        }

        private RoundedBox Box
        {
            get { return this.Element as RoundedBox; }
        }

        public override void Draw(Canvas canvas)
        {
            if(Box == null)
            {
                return;
            }

            var rect = new Android.Graphics.Rect();
            var backgroundPaint = new Android.Graphics.Paint
            {
                Color = Box.BackgroundColor.ToAndroid(),
                AntiAlias = true
            };
            this.GetDrawingRect(rect);

            // The ratio of pixel width to element width converts the radius: a width of 100 drawn
            // as 300 pixels with radius 8 gives 24.
            var r = (float)((double)rect.Width() / Box.Width * Box.CornerRadius);
            
            // base.Draw is not called, so this rectangle is the only drawing done here.
            canvas.DrawRoundRect(new RectF(rect), r, r, backgroundPaint);
        }
    }
}
