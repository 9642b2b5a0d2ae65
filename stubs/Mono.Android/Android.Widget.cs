// Stand-in for Mono.Android: Android.Widget (TextView, Button, ImageView, Toast). Text sizes are
// kept in pixels; nothing is rendered. A toast is written to standard output.
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        readonly Paint paint = new Paint();

        public TextView(Context context) : base(context)
        {
            paint.TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, 14f, Resources.DisplayMetrics);
        }

        public string Text { get; set; }

        public Paint Paint
        {
            get { return paint; }
        }

        public Typeface Typeface
        {
            get { return paint.Typeface; }
            set { paint.SetTypeface(value); }
        }

        public void SetText(string text, BufferType type)
        {
            Text = text;
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            paint.TextSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);
        }

        public void SetTextColor(Color color)
        {
            paint.Color = color;
        }

        /// <summary>
        /// Ignored here, so the text is neither shown nor measured in capitals.
        /// </summary>
        public void SetAllCaps(bool allCaps)
        {
        }

        /// <summary>The natural size of the text in one line.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Both specs are ignored, so the measured size can exceed the space offered, unlike
            // Android's TextView, which keeps within an exact or at-most spec.
            var bounds = new Rect();
            var text = Text ?? string.Empty;
            paint.GetTextBounds(text, 0, text.Length, bounds);
            SetMeasuredDimension(bounds.Width(), bounds.Height());
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public void SetScaleType(ScaleType scaleType)
        {
        }

        public void SetImageBitmap(Bitmap bm)
        {
        }

        public enum ScaleType
        {
            FitCenter = 3,
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Console.WriteLine("Toast: " + text);
        }
    }
}
