// Stand-in for Mono.Android: Android.Graphics (Canvas, Paint, Color, Rect, RectF, Path, Bitmap,
// Shader, LinearGradient, Typeface) and Android.Graphics.Drawables (Drawable, BitmapDrawable).
// Nothing is drawn: canvases and bitmaps hold no pixels, and text metrics are estimated from the
// text size.
using System;
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public byte A { get; }

        public static Color Black
        {
            get { return new Color(0, 0, 0, 255); }
        }

        public static Color Navy
        {
            get { return new Color(0, 0, 128, 255); }
        }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public Rect(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom)
        {
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width()
        {
            return Right - Left;
        }

        public int Height()
        {
            return Bottom - Top;
        }

        public int CenterX()
        {
            return (Left + Right) >> 1;
        }

        public int CenterY()
        {
            return (Top + Bottom) >> 1;
        }
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public RectF(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom)
        {
        }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }
    }

    public class Path : Java.Lang.Object
    {
        public void Reset()
        {
        }

        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir)
        {
        }

        public void Close()
        {
        }

        public enum Direction
        {
            Cw = 0,
            Ccw = 1,
        }
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        Bitmap()
        {
        }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            // Width, height and config are ignored, and no pixels are held. Android throws
            // IllegalArgumentException when the width or height is not positive.
            return new Bitmap();
        }

        public enum Config
        {
            Argb8888 = 5,
        }
    }

    public class Canvas : Java.Lang.Object
    {
        int saveCount = 1;

        public Canvas(Bitmap bitmap)
        {
        }

        public int Save()
        {
            return saveCount++;
        }

        public void Restore()
        {
            // Extra restores are silently ignored here, where Android throws IllegalStateException
            // when restore is called more times than save.
            if (saveCount > 1)
            {
                saveCount--;
            }
        }

        public bool ClipPath(Path path)
        {
            // This is always true, where Android returns whether the resulting clip is non-empty.
            return true;
        }

        public void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
        }

        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint)
        {
        }

        public void DrawPath(Path path, Paint paint)
        {
        }

        public void DrawText(string text, float x, float y, Paint paint)
        {
        }
    }

    public class Shader : Java.Lang.Object
    {
        public enum TileMode
        {
            Clamp = 0,
            Repeat = 1,
            Mirror = 2,
        }
    }

    public class LinearGradient : Shader
    {
        public LinearGradient(float x0, float y0, float x1, float y1, Color color0, Color color1, Shader.TileMode tile)
        {
        }
    }

    public class Paint : Java.Lang.Object
    {
        public Paint()
        {
            TextSize = 12f;
        }

        public bool AntiAlias { get; set; }

        public bool Dither { get; set; }

        public Color Color { get; set; }

        public float StrokeWidth { get; set; }

        public float TextSize { get; set; }

        public Align TextAlign { get; set; }

        internal Typeface Typeface { get; private set; }

        public void SetStyle(Style style)
        {
        }

        public Shader SetShader(Shader shader)
        {
            // The shader is returned but not stored in the paint, as Android would store it.
            return shader;
        }

        public Typeface SetTypeface(Typeface typeface)
        {
            Typeface = typeface;
            return typeface;
        }

        /// <summary>Estimated: each character half the text size wide.</summary>
        public float MeasureText(string text)
        {
            return text.Length * TextSize * 0.5f;
        }

        /// <summary>Estimated: the ascent is 3/4 and the descent 1/4 of the text size.</summary>
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            bounds.Left = 0;
            bounds.Top = -(int)Math.Ceiling(TextSize * 0.75f);
            bounds.Right = (int)Math.Ceiling(MeasureText(text.Substring(start, end - start)));
            bounds.Bottom = (int)Math.Ceiling(TextSize * 0.25f);
        }

        public enum Style
        {
            Fill = 0,
            Stroke = 1,
            FillAndStroke = 2,
        }

        public enum Align
        {
            Left = 0,
            Center = 1,
            Right = 2,
        }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
    }

    /// <summary>A font by name; a font from an asset or a file must exist.</summary>
    public class Typeface : Java.Lang.Object
    {
        static readonly Typeface defaultTypeface = new Typeface("sans-serif");

        Typeface(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public static Typeface Default
        {
            get { return defaultTypeface; }
        }

        public static Typeface Create(string familyName, TypefaceStyle style)
        {
            // The style argument is ignored, and only the family name is kept.
            return new Typeface(familyName);
        }

        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            try
            {
                mgr.Open(path).Dispose();
            }
            catch (IOException)
            {
                throw new Java.Lang.RuntimeException("Font asset not found " + path);
            }
            return new Typeface(path);
        }

        public static Typeface CreateFromFile(string path)
        {
            if (!File.Exists(path))
            {
                throw new Java.Lang.RuntimeException("Font not found " + path);
            }
            return new Typeface(path);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }
}
