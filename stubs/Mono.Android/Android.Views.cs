// Stand-in for Mono.Android: Android.Views (View, ViewGroup, MotionEvent, Window, the window
// manager and display). Nothing is rendered: views keep their size and state only.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        readonly Context context;

        public View(Context context)
        {
            this.context = context;
        }

        public Context Context
        {
            get { return context; }
        }

        public Android.Content.Res.Resources Resources
        {
            get { return context.Resources; }
        }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        public bool LongClickable { get; set; }

        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler<LongClickEventArgs> LongClick;

        /// <summary>Hands the event to the Touch handlers; true when one of them handled it.</summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            var handler = Touch;
            if (handler == null)
            {
                return false;
            }
            var args = new TouchEventArgs(true, e);
            handler(this, args);
            return args.Handled;
        }

        /// <summary>Hands a long click to the LongClick handlers; true when one of them handled it.</summary>
        public bool PerformLongClick()
        {
            var handler = LongClick;
            if (handler == null)
            {
                return false;
            }
            var args = new LongClickEventArgs(true);
            handler(this, args);
            return args.Handled;
        }

        /// <summary>Places the view; a change of size calls OnSizeChanged.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            int oldWidth = Width;
            int oldHeight = Height;
            Left = l;
            Top = t;
            Width = r - l;
            Height = b - t;
            if (Width != oldWidth || Height != oldHeight)
            {
                OnSizeChanged(Width, Height, oldWidth, oldHeight);
            }
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        /// <summary>Takes the size that the specs give (0 when a spec leaves it open).</summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(SpecSize(widthMeasureSpec), SpecSize(heightMeasureSpec));
        }

        static int SpecSize(int measureSpec)
        {
            const int unspecified = 0;
            // The top two bits hold the mode and the low 30 bits the size. An unspecified spec
            // gives 0 here, where Android's default measuring would use the suggested minimum
            // size.
            return (measureSpec & unchecked((int)0xC0000000)) == unspecified ? 0 : measureSpec & 0x3FFFFFFF;
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        public void GetDrawingRect(Rect outRect)
        {
            outRect.Left = 0;
            outRect.Top = 0;
            outRect.Right = Width;
            outRect.Bottom = Height;
        }

        public Android.Graphics.Drawables.Drawable Background { get; set; }

        /// <summary>
        /// Ignored here: Background stays as it was, while Android sets a color drawable as the
        /// background.
        /// </summary>
        public void SetBackgroundColor(Color color)
        {
        }

        public void SetWillNotDraw(bool willNotDraw)
        {
        }

        /// <summary>
        /// Schedules no redraw, unlike Android; OnDraw runs only when Draw is called directly.
        /// </summary>
        public void Invalidate()
        {
        }

        public virtual void Draw(Canvas canvas)
        {
            OnDraw(canvas);
            DispatchDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void DispatchDraw(Canvas canvas)
        {
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public void AddView(View child)
        {
            children.Add(child);
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            foreach (var child in children)
            {
                child.Draw(canvas);
            }
        }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly float x;
        readonly float y;

        MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            this.x = x;
            this.y = y;
        }

        public MotionEventActions Action { get; }

        /// <summary>The point of the event in the view's own pixels.</summary>
        public float GetX()
        {
            return x;
        }

        public float GetY()
        {
            return y;
        }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            // The down time, event time and meta state are dropped, so only the action and the
            // point can be read back.
            return new MotionEvent(action, x, y);
        }
    }

    [Flags]
    public enum SoftInput
    {
        AdjustResize = 0x10,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
        Fullscreen = 0x400,
        TranslucentStatus = 0x4000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000),
    }

    /// <summary>The activity's window; its settings have no visible effect here.</summary>
    public class Window : Java.Lang.Object
    {
        public void SetSoftInputMode(SoftInput mode)
        {
        }

        public void AddFlags(WindowManagerFlags flags)
        {
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
        }

        public void SetStatusBarColor(Color color)
        {
        }
    }

    public interface IWindowManager : Android.Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay
        {
            get { return new Display(); }
        }
    }

    /// <summary>The stand-in screen: 1080 x 1920 pixels at density 3 (480 dpi).</summary>
    public class Display : Java.Lang.Object
    {
        public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
        {
            // Fixed values, with ScaledDensity equal to Density, so Sp and Dip convert alike: 14
            // sp is 42 pixels.
            outMetrics.WidthPixels = 1080;
            outMetrics.HeightPixels = 1920;
            outMetrics.Density = 3f;
            outMetrics.ScaledDensity = 3f;
            outMetrics.Xdpi = 480f;
            outMetrics.Ydpi = 480f;
        }
    }
}
