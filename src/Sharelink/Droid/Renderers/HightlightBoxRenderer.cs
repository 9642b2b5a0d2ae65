using Android;
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.Linq;
using Sharelink.Infrastructure.Views.Controls;
using Android.Util;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Sharelink.Infrastructure.Views.Controls.HighlightBoxView), typeof(Sharelink.Droid.Renderers.HightlightBoxRenderer))]

namespace Sharelink.Droid.Renderers
{
    /// <summary>
    /// Draws the border at the same pixel scale as the corner radius and keeps the stroke inside
    /// the view bounds.
    /// </summary>
    public class HightlightBoxRenderer:GradientBoxRenderer
    {
        private const string LOG_TAG = "Sharelink_GradientBoxRenderer";
        public HightlightBoxRenderer(Context context) : base(context)
        {
        }

        protected override Canvas DrawBorder(Canvas canvas)
        {
            if (Box.BorderWidth <= 0
                || Box.Width <= 0
                || Box.Height <= 0)
            {
                return canvas;
            }
            //since Xamarin Forms ShadorFrame miss border support, I have to implement border here
            //because Xamarin Form also use this renderer to draw shadow, I have to calculate the ratio to make boarder match shadow
            var windowBounds = new Android.Graphics.Rect();
            this.GetDrawingRect(windowBounds);
            // Pixels per layout unit. For example, 300 px over a width of 100 gives 3, so a border
            // width of 2 becomes a 6 px stroke.
            double ratio = (double)windowBounds.Width() / Box.Width;
            var borderWidth = (float)(ratio * Box.BorderWidth);
            var shadowBorderWidth = 2 * borderWidth;
            // The stroke covers both opposite sides. If twice its width exceeds either dimension,
            // there is no room for a border, so it is logged and skipped.
            if (shadowBorderWidth > windowBounds.Width()
                || shadowBorderWidth > windowBounds.Height())
            {
                Log.Error(LOG_TAG, $"Invalid Rectangle Layout: Width={windowBounds.Width()}, Height={windowBounds.Height()}, Border Width={borderWidth}");
                return canvas;
            }

            // since Android border rectangle build from center of the drawline
            //it's top/left edge is at the center of boardline which will hide part of border
            //sp the boarder rect should not use the drawing rect
            int borderoffset = (int)(borderWidth / 2);
            float r = 0;
            r = (float)(ratio * Box.CornerRadius);
            Paint borderPaint = new Paint
            {
                AntiAlias = true,
                Color = BorderColor.ToAndroid(),
                StrokeWidth = borderWidth
            };
            borderPaint.SetStyle(Paint.Style.Stroke);
            var borderRect = new Android.Graphics.Rect(windowBounds.Left + borderoffset, windowBounds.Top + borderoffset, windowBounds.Right - borderoffset, windowBounds.Bottom - borderoffset);
            canvas.DrawRoundRect(new RectF(borderRect), r,r,
                     borderPaint);
            return canvas;
            
           
        }
      
    }
   
}
