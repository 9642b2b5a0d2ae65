/*
 * Draws a CircleLabel on Android as a circle or a rounded square (Squircle), with an optional drop
 * shadow, a flat fill, a stroked border and the label's text centred on top. DispatchDraw paints
 * this background before the base drawing, in the order shadow, fill, border, text, so each layer
 * covers the one before it. The paints, the drawing rect and the canvas-to-element width ratio are
 * built on first use and cached in fields. A change to any watched property clears them and
 * invalidates the view, so the next draw rebuilds them from current values.
 */
using Android.Content;
using Android.Graphics;
using Android.Renderscripts;
using Android.Views.Animations;
using Android.Widget;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Infrastructure.Views.Controls;
using System;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Sharelink.Infrastructure.Views.Controls.CircleLabel), typeof(Sharelink.Droid.Renderers.CircleLabelRenderer))]

namespace Sharelink.Droid.Renderers
{
    /// <summary>
    /// Registered for CircleLabel by the assembly attribute above; the element is read through the
    /// Label property, which is null for any other element type.
    /// </summary>
    public class CircleLabelRenderer : LabelRenderer
    {
        private Paint _gradientPainter;
        private Paint _borderPainter;
        private Paint _shadowPainter;
        private Rect _originalRect;
        private readonly float density;
        /// <summary>
        /// Ratio of the drawing rect's pixel width to the element's Width; -1 means not yet
        /// computed, and whichever of Radius and BorderPainter runs first computes it.
        /// </summary>
        private double _canvasDensityRatio = -1;
        public CircleLabelRenderer(Context context) : base(context)
        {
            density = this.Resources.DisplayMetrics.Density;

        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);
            // Only an attached element triggers a redraw.
            if (e.NewElement != null)
                UpdateLabel();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // These changes clear the cached paints, OriginalRect and the density ratio so they
            // are rebuilt on the next draw, then trigger a redraw.
            if (e.PropertyName == Xamarin.Forms.VisualElement.BackgroundColorProperty.PropertyName
             || e.PropertyName == CircleLabel.CornerRadiusProperty.PropertyName
             || e.PropertyName == Xamarin.Forms.VisualElement.HeightRequestProperty.PropertyName
             || e.PropertyName == Xamarin.Forms.VisualElement.WidthRequestProperty.PropertyName
             || e.PropertyName == CircleLabel.ShadowOffsetProperty.PropertyName
             || e.PropertyName == CircleLabel.CircleShapeProperty.PropertyName
             || e.PropertyName == CircleLabel.BorderColorProperty.PropertyName
             || e.PropertyName == CircleLabel.HasDropShadowProperty.PropertyName
             || e.PropertyName == CircleLabel.BorderWidthProperty.PropertyName)
            {
                _gradientPainter = null;
                _borderPainter = null;
                _shadowPainter = null;
                _originalRect = null;
                _canvasDensityRatio = -1;
                UpdateLabel();
            }
        }

        /// <summary>
        /// Drawing the custom background before base.DispatchDraw puts it beneath whatever the base
        /// class draws.
        /// </summary>
        protected override void DispatchDraw(Canvas canvas)
        {
            DrawBackground(canvas);
            base.DispatchDraw(canvas);
        }

        private void DrawBackground(Canvas canvas)
        {
            // The native background is made transparent on every draw, so only the shapes drawn
            // below show behind the text.
            this.SetBackgroundColor(Xamarin.Forms.Color.Transparent.ToAndroid());
            DrawShadow(canvas);
            DrawGradient(canvas);
            DrawBorder(canvas);
            DrawText(canvas);
        }

        private void DrawShadow(Canvas canvas)
        {

            // A copy is taken because the squircle branch widens the rect; editing the cached
            // OriginalRect would move every later layer.
            var rect = new Rect(OriginalRect);

            if ((this.Label.HasDropShadow))
            {
                // For a squircle the shadow rect grows at the bottom and right by the offset,
                // truncated to int, so an offset of (4, 6) turns 0,0,100,100 into 0,0,104,106. Any
                // other shape draws a circle whose centre is shifted by the offset.
                if (Label.CircleShape == Data.Abstractions.Enums.CircleLabelShape.Squircle)
                {
                    rect.Bottom += (int)Label.ShadowOffset.Height;
                    rect.Right += (int)Label.ShadowOffset.Width;
                    canvas.DrawRoundRect(
                    new RectF(rect),
                    Radius,
                    Radius,
                    ShadowPainter);
                }
                else
                {
                    canvas.DrawCircle(
                    rect.CenterX() + (float)(this.Label.ShadowOffset.Width),
                    rect.CenterY() + (float)(this.Label.ShadowOffset.Height),
                    Radius,
                    ShadowPainter);
                }
            }
        }

        private void DrawGradient(Canvas canvas)
        {
            var rect = new Rect(OriginalRect);
            // Any shape other than Squircle is drawn as a circle centred in the drawing rect, as
            // in DrawBorder.
            if(Label.CircleShape == CircleLabelShape.Squircle)
            {              
                canvas.DrawRoundRect(new RectF(rect), Radius, Radius, GradientPainter);

            }
            else
            {
                canvas.DrawCircle(rect.CenterX(), rect.CenterY(), Radius, GradientPainter);
            }
        }

        private void DrawBorder(Canvas canvas)
        {
            var rect = new Rect(OriginalRect);
            if (Label.CircleShape == CircleLabelShape.Squircle)
            {
                canvas.DrawRoundRect(new RectF(rect), Radius, Radius, BorderPainter);
            }
            else
            {
                canvas.DrawCircle(rect.CenterX(), rect.CenterY(), Radius, BorderPainter);
            }
        }

        private void DrawText(Canvas canvas)
        {
            // The native Text is emptied so the TextView does not draw the text a second time.
            // A null Label.Text is treated as empty, because its Length is read below.
            Control.Text = String.Empty;
            var text = Label.Text ?? String.Empty;
            var rect = new Rect(OriginalRect);
            var textRect = new Rect();
            // Height is measured with the native control's paint, not the one built below, so the
            // shift follows the control's own text size.
            Control.Paint.GetTextBounds(text, 0, text.Length, textRect);
            var textheight = textRect.Height();
            var scaledDensity = base.Context.Resources.DisplayMetrics.ScaledDensity;
            // The divisor becomes 2 unless scaledDensity truncates to 2: at 3.0, 30 px tall text
            // moves down 15 px; at 2.625 it moves down about 11.4 px.
            if ((int)scaledDensity != 2)
                scaledDensity = 2;
            var moveDown = textheight / scaledDensity;
           
            var paint = new Paint()
            {
                AntiAlias = true,
                Color = Label.TextColor.ToAndroid()
            };

            paint.SetStyle(Paint.Style.Fill);
            paint.SetTypeface(Control.Typeface);
            // FontSize is treated as dp and converted to pixels for this paint.
            paint.TextSize = DpToPixels((float)Label.FontSize); 
            paint.TextAlign = Paint.Align.Center;
            // With Align.Center the x coordinate is the text's horizontal centre, and y is its
            // baseline, lowered from the rect's centre by moveDown.
            canvas.DrawText(
              text,
              rect.CenterX(), 
              rect.CenterY() + moveDown,
              paint);
        }

        /// <summary>
        /// Rewrites rect in place: left and top move to the centre minus the text width or height
        /// divided by scaledDensity and minus 20, then right and bottom become the old values minus
        /// the new left and top.
        /// </summary>
        private void GetSquircleTextBounds(Rect rect)
        {
            var textHalfEm = BorderPainter.MeasureText(Label.Text) / 2;
            var textRect = new Rect();
            Control.Paint.GetTextBounds(Label.Text, 0, Label.Text.Length, textRect);
            var scaleTextDensity = Context.Resources.DisplayMetrics.ScaledDensity;
            var textWidth = textRect.Width() / scaleTextDensity;
            var textHeight = textRect.Height() / scaleTextDensity;
            rect.Left = rect.CenterX() - (int)textWidth - 20;
            rect.Right = rect.Right - rect.Left;
            rect.Top = rect.CenterY() - (int)textHeight - 20;
            rect.Bottom = rect.Bottom - rect.Top;
        }
        private float DpToPixels(float valueInDp)
        {
            var metrics = Context.Resources.DisplayMetrics;
            return  Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, valueInDp, metrics);
        }

        

        /// <summary>
        /// The rect is captured on first access and kept until a watched property changes.
        /// </summary>
        private Rect OriginalRect
        {
            get
            {
                if(_originalRect == null)
                {
                    _originalRect = new Rect();
                    base.GetDrawingRect(_originalRect);
                }
                return _originalRect;
            }
        }
    
        private Paint GradientPainter
        {
            get
            {
                if (_gradientPainter == null)
                {
                    // Both gradient stops use the background colour, so the fill is solid; Height
                    // is read only when the paint is built.
                    var gradient = new LinearGradient(0, 0, 0, Height, Label.BackgroundColor.ToAndroid(), Label.BackgroundColor.ToAndroid(), Shader.TileMode.Mirror);
                    _gradientPainter = new Paint
                    {
                        Dither = true
                    };
                    _gradientPainter.SetShader(gradient);
                    _gradientPainter.SetStyle(Paint.Style.Fill);
                }
                return _gradientPainter;
            }
        }

        private Paint BorderPainter
        {
            get
            {
                if (_borderPainter == null)
                {
                    // With a 110 px wide drawing rect and a Width of 40 the ratio is 2.75, so a
                    // BorderWidth of 2 gives a 5.5 px stroke.
                    if(_canvasDensityRatio < 0)
                    {
                        var drawingRect = new Rect();
                        base.GetDrawingRect(drawingRect);
                        _canvasDensityRatio = (double)drawingRect.Width() / Label.Width;
                    }

                    _borderPainter = new Paint
                    {
                        AntiAlias = true,
                        Color = Label.BorderColor.ToAndroid(),
                        StrokeWidth = (float)(_canvasDensityRatio * Label.BorderWidth)
                    };
                    // A stroke is centred on the shape's edge, so half of it falls outside the
                    // fill.
                    _borderPainter.SetStyle(Paint.Style.Stroke);
                }

                return _borderPainter;
            }
        }

        private Paint ShadowPainter
        {
            get
            {
                if (_shadowPainter == null)
                {
                    var shadowColor = Label.ShadowColor.ToAndroid();
                    byte red = shadowColor.R;
                    byte blue = shadowColor.B;
                    byte green = shadowColor.G;
                    byte alpha = shadowColor.A;
                    _shadowPainter = new Paint
                    {
                        Dither = true
                    };
                    _shadowPainter.SetStyle(Paint.Style.Fill);
                    // The shadow fades from the colour's full alpha at the top to half of it at
                    // Height, mirrored beyond; an alpha of 200 runs from 200 to 100.
                    var gradient = new LinearGradient(0, 0, 0, Height, new Android.Graphics.Color(red, green, blue, alpha), new Android.Graphics.Color(red, green, blue, (byte)(alpha / 2)), Shader.TileMode.Mirror);
                    _shadowPainter.SetShader(gradient);
                }
                return _shadowPainter;
            }
        }

        private CircleLabel Label
        {
            // Radius and UpdateLabel check this for null.
            get { return this.Element as CircleLabel; }
        }

        private float Radius
        {
            get
            {
                if (Label == null)
                {
                    return 0;
                }

                if (_canvasDensityRatio < 0)
                {
                    var drawingRect = new Rect();
                    GetDrawingRect(drawingRect);
                    _canvasDensityRatio = (double)drawingRect.Width() / Label.Width;
                }

                // A circle leaves room for shadow and border: Width and Height 40, ShadowOffset
                // (2, 3) and BorderWidth 1 give 40 - max(3 + 1, 2 + 1) = 36, while a squircle uses
                // the longer side. The value is then scaled and halved, so a ratio of 2.75 turns
                // 36 into 49.5; a ratio of exactly 2 returns it unscaled.
                float diameter;
                if(Label.CircleShape == CircleLabelShape.Circle)
                {
                    var longerSide = Math.Max(Label.Width, Label.Height);
                    var shadowMultiplier = Math.Max(Label.ShadowOffset.Height + Label.BorderWidth, Label.ShadowOffset.Width + Label.BorderWidth);
                    diameter = (float)(longerSide - shadowMultiplier);
                }
                else
                {
                    diameter = (float)Math.Max(Label.Width, Label.Height);

                }
                //Android seems to be larger as the canvas is larger than the actual control size.
                if (_canvasDensityRatio !=  2)
                    diameter = (float)((_canvasDensityRatio * diameter) /2);
                return diameter;
            } 
        }

        private void UpdateLabel()
        {
            // Invalidate schedules a redraw, which rebuilds any caches cleared beforehand.
            if (Label == null) return;

            this.Invalidate();
        }
    }
}
