/*
 * Provides the shared Android rendering for SharelinkButtonBase buttons by painting the button's
 * shape into a bitmap and setting it as the native button's background. OnElementChanged links the
 * Forms element (XF_Button) to the native control (Droid_Button) and applies upper-casing, touch
 * and long-click handlers, the first background bitmap, a font and the font size. Later property
 * changes either reapply the font size, rebuild the bitmap, or update the text colour and
 * long-click wiring. Subclasses can override DrawBackground and DrawOutline to change the shape.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Sharelink.Infrastructure.Views.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Sharelink.Droid.Renderers
{
    /// <summary>
    /// Preserve with AllMembers keeps every member of this type from being removed by the linker.
    /// </summary>
    [Preserve(AllMembers = true)]
    public abstract class SharelinkButtonRenderer : ButtonRenderer
    {
        /// <summary>
        /// Rebuilt from the view's Left, Top, Width and Height on each Down touch.
        /// </summary>
        private Android.Graphics.Rect rect;
        public SharelinkButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
            int width = 0;
            int height = 0;
            Bitmap bitmap = null;
            // On detach NewElement is null, so the old element is used and the handler removal
            // below still runs.
            this.XF_Button = e.NewElement != null ? e.NewElement as SharelinkButtonBase : e.OldElement as SharelinkButtonBase;
            if (XF_Button == null)
                return;
            this.Droid_Button = this.Control;
            if (this.Droid_Button == null)
                return;

            // Captured once, as Android colours, when an element is attached.
            XF_TextColor = XF_Button.TextColor.ToAndroid();
            XF_BackgroundColor = XF_Button.BackgroundColor.ToAndroid();

            // Upper-casing is only switched on here, and only for buttons that have text.
            if (XF_Button.IsUpperCase && !String.IsNullOrEmpty(XF_Button.Text))
                this.Droid_Button.SetAllCaps(true);

            // Removing before adding avoids a second subscription when this renderer gets another
            // element; on detach the handler is only removed.
            this.Droid_Button.Touch -= OnTouched;
            if (e.NewElement != null)
                this.Droid_Button.Touch += OnTouched;

            // Long click is wired here only when LongClickable is already true; later changes go
            // through OnElementPropertyChanged.
            if (XF_Button.LongClickable)
            {
                this.Droid_Button.LongClick -= OnLongClick;
                this.Droid_Button.LongClick += OnLongClick;
            }

            width = (int)XF_Button.WidthRequest; //width of Control
            height = (int)XF_Button.HeightRequest; //height of Control

            // Xamarin.Forms leaves WidthRequest and HeightRequest at -1 when unset. The shape is
            // then not drawn, but the font family and font size setup below still run.
            if (width > 0 && height > 0)
            {
                bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
                using (Canvas canvas = new Canvas(bitmap))
                {
                    // A toggled button is filled with ToggledColor, otherwise with
                    // BackgroundColor; the outline is drawn over the fill.
                    Android.Graphics.Color backgroundColor = XF_Button.IsToggled
                                                ? XF_Button.ToggledColor.ToAndroid() : XF_Button.BackgroundColor.ToAndroid();
                    DrawBackground(canvas, width, height, backgroundColor);
                    DrawOutline(canvas, width, height);
                }
                // The bitmap becomes the native background, replacing the native button's own.
                this.Droid_Button.Background = new Android.Graphics.Drawables.BitmapDrawable(Resources, bitmap);
            }
            // FontFamily is tried first as an asset named FontFamily plus ".ttf", then as a file
            // path of that name, and the default typeface is used when both throw; "Lato" tries
            // the asset Lato.ttf.
            if (!String.IsNullOrEmpty(XF_Button.FontFamily))
            {
                try
                {
                    this.Droid_Button.Typeface = Android.Graphics.Typeface.CreateFromAsset(Context.Assets, XF_Button.FontFamily + ".ttf");
                }
                catch (Exception)
                {
                    try
                    {
                        this.Droid_Button.Typeface = Android.Graphics.Typeface.CreateFromFile(XF_Button.FontFamily + ".ttf");
                    }
                    catch (Exception)
                    {
                        this.Droid_Button.Typeface = Android.Graphics.Typeface.Default;
                    }
                }
            }
            // Runs on every element change, even when the size check skipped the bitmap.
            SetFontSizeAgain();
        }

        private void OnLongClick(object sender, Android.Views.View.LongClickEventArgs e)
        {
            // Forwards the native long click to the Forms element.
            XF_Button.OnLongPressed();
        }
        /// <summary>
        /// Down calls OnDown, and Up and Cancel call OnUp. Move and other actions call neither.
        /// </summary>
        private void OnTouched(object sender, Android.Views.View.TouchEventArgs args)
        {
            var view = sender as Android.Views.View;
            int width = 0; //width of Control
            int height = 0; //height of Control

            Bitmap bitmap = null;
            Android.Graphics.Color backgroundColor;

            switch (args.Event.Action)
            {
                case MotionEventActions.Down:
                   // Width and Height are passed as the rect's right and bottom values.
                   this.rect = new Android.Graphics.Rect(view.Left, view.Top, view.Width, view.Height);
                    // OnDown is raised before the size check, so it fires even without a requested
                    // size.
                    XF_Button.OnDown();
                    width = (int)XF_Button.WidthRequest; //width of Control
                    height = (int)XF_Button.HeightRequest; //height of Control
                    if (width <= 0 || height <= 0)
                    {
                        args.Handled = false;
                        return;
                    }
                    using (bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888))
                    {
                        using (Canvas canvas = new Canvas(bitmap))
                        {
                            backgroundColor = XF_Button.IsToggled
                                                ? XF_Button.ToggledColor.ToAndroid() : XF_Button.BackgroundColor.ToAndroid();
                            DrawBackground(canvas, width, height, backgroundColor);
                            DrawOutline(canvas, width, height);
                        }
                    }
                    break;
                case MotionEventActions.Move:
                    break;

                case MotionEventActions.Cancel:
                case MotionEventActions.Up:
                    // Cancel shares the Up path, so an aborted gesture still ends with OnUp.
                    XF_Button.OnUp();
                    width = (int)XF_Button.WidthRequest; //width of Control
                    height = (int)XF_Button.HeightRequest; //height of Control
                    if (width <= 0 || height <= 0)
                    {
                        args.Handled = false;
                        return;
                    }
                    using (bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888))
                    {
                        using (Canvas canvas = new Canvas(bitmap))
                        {
                            
                            backgroundColor = XF_Button.IsToggled
                                                ? XF_Button.ToggledColor.ToAndroid() : XF_Button.BackgroundColor.ToAndroid();
                            DrawBackground(canvas, width, height, backgroundColor);
                            DrawOutline(canvas, width, height);
                        }
                    }
                    break;
            }
            // Handled stays false so the native button still receives the event and raises its
            // click.
            args.Handled = false;
        }

        protected override void OnDraw(Canvas canvas)
        {
           
            base.OnDraw(canvas);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Names come from Label's bindable properties, so they match any property of the same
            // name, such as Button's Text or FontSize; these changes return before the checks
            // below.
            if (e.PropertyName == Label.FormattedTextProperty.PropertyName
                || e.PropertyName == Label.TextProperty.PropertyName
                || e.PropertyName == Label.FontAttributesProperty.PropertyName
                || e.PropertyName == Label.FontProperty.PropertyName
                || e.PropertyName == Label.FontSizeProperty.PropertyName
                || e.PropertyName == Label.FontFamilyProperty.PropertyName)
            {
                SetFontSizeAgain();
                return;
            }
            // Any change to colours, border, corner radius or toggled state rebuilds the
            // background bitmap from current values.
            if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName
                || e.PropertyName == Xamarin.Forms.Button.BorderColorProperty.PropertyName
                || e.PropertyName == Xamarin.Forms.Button.BorderWidthProperty.PropertyName
                || e.PropertyName == Xamarin.Forms.Button.CornerRadiusProperty.PropertyName
                || e.PropertyName == SharelinkButtonBase.IsToggledProperty.PropertyName
                || e.PropertyName == SharelinkButtonBase.ToggledColorProperty.PropertyName)
            {
                int width = (int)XF_Button.WidthRequest; //width of Control
                int height = (int)XF_Button.HeightRequest; //height of Control
                // Without both size requests set there is no bitmap size, and the background stays
                // as it was.
                if (width <= 0 || height <= 0)
                    return;
                Bitmap bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
                using (Canvas canvas = new Canvas(bitmap))
                {
                    Android.Graphics.Color backgroundColor = XF_Button.IsToggled
                                                ? XF_Button.ToggledColor.ToAndroid() : XF_Button.BackgroundColor.ToAndroid();
                    DrawBackground(canvas, width, height, backgroundColor);
                    DrawOutline(canvas, width, height);
                }
                this.Droid_Button.Background = new Android.Graphics.Drawables.BitmapDrawable(Resources, bitmap);
            }
            else if (e.PropertyName == Xamarin.Forms.Button.TextColorProperty.PropertyName)
            {
                this.Droid_Button.SetTextColor(XF_Button.TextColor.ToAndroid());
            }
            else if (e.PropertyName == SharelinkButtonBase.LongClickableProperty.PropertyName)
            {
                // Turning long click off also removes the handler, so no further OnLongPressed
                // calls are forwarded.
                this.Droid_Button.LongClickable = XF_Button.LongClickable;
                if (XF_Button.LongClickable)
                {
                    this.Droid_Button.LongClick -= OnLongClick;
                    this.Droid_Button.LongClick += OnLongClick;
                }
                else
                {
                    this.Droid_Button.LongClick -= OnLongClick;
                }
            }
        }

        protected void SetFontSizeAgain()
        {
            // Rereads the element on each call and fetches the native control only if none is
            // stored yet.
            this.XF_Button = Element as SharelinkButtonBase;
            if (XF_Button == null) return;

            if (this.Droid_Button == null)
            {
                this.Droid_Button = this.Control;
                if (this.Droid_Button == null)
                    return;
            }
            // The value from Font.ToScaledPixel is applied in dp units, so Android scales it by
            // display density but not by the user's text-size setting.
            this.Droid_Button.SetTextSize(Android.Util.ComplexUnitType.Dip, XF_Button.Font.ToScaledPixel());
        }
        /// <summary>
        /// Fills the whole width by height area as one rounded rectangle; a CornerRadius of 8 at
        /// density 2.5 gives 20 px corners.
        /// </summary>
        protected virtual void DrawBackground(Canvas canvas, int width, int height, Android.Graphics.Color color)
        {
            var paint = new Paint { AntiAlias = true };
            var path = new Path();
            float cornerRadius = Context.ToPixels((double)XF_Button.CornerRadius);
            path.AddRoundRect(new Android.Graphics.RectF(0, 0, width, height), cornerRadius, cornerRadius, Path.Direction.Cw);
            paint.Color = color;
            paint.SetStyle(Paint.Style.Fill);
            canvas.DrawPath(path, paint);
        }

        /// <summary>
        /// The rectangle is inset by half the stroke on every side to keep the whole border inside
        /// the bitmap: at density 2 a BorderWidth of 1.5 gives a 3 px stroke, a 1.5 px inset, and a
        /// CornerRadius of 8 becomes 16 - 1.5 = 14.5 px.
        /// </summary>
        protected virtual void DrawOutline(Canvas canvas, int width, int height)
        {
            if (this.XF_Button == null)
                this.XF_Button = Element as SharelinkButtonBase;

            if (XF_Button == null) return;

            // A zero or negative border width leaves the fill without an outline.
            if (this.XF_Button.BorderWidth <= 0) return;

            using (Android.Graphics.Paint paint = new Android.Graphics.Paint() { AntiAlias = true })
            using (Android.Graphics.Path path = new Android.Graphics.Path())
            {
                var newStrokeWidth = Context.ToPixels(XF_Button.BorderWidth);
                var borderInset = newStrokeWidth / 2;
                float cornerRadius = Math.Max(Context.ToPixels((double)XF_Button.CornerRadius) - borderInset, 0); //adjust corner radius as the stroke line is in center
                path.AddRoundRect(new Android.Graphics.RectF(borderInset, borderInset, width - borderInset, height - borderInset), cornerRadius, cornerRadius, Path.Direction.Cw);
                paint.StrokeWidth = newStrokeWidth;
                paint.SetStyle(Paint.Style.Stroke);
                paint.Color = XF_Button.BorderColor.ToAndroid();
                canvas.DrawPath(path, paint);
            }
        }

        /// <summary>
        /// Set from Control in OnElementChanged, or in SetFontSizeAgain when still unset.
        /// </summary>
        protected global::Android.Widget.Button Droid_Button
        {
            get;set;
        }
        /// <summary>
        /// Null when the element is not a SharelinkButtonBase.
        /// </summary>
        protected SharelinkButtonBase XF_Button
        {
            get;set;
        }
        protected global::Android.Graphics.Color XF_TextColor
        {
            get;set;
        }
        protected global::Android.Graphics.Color XF_BackgroundColor
        {
            get;set;
        }
    }
}
