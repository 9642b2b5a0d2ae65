// Stand-in for Mono.Android: Android.Util (Log to standard error, TypedValue, DisplayMetrics).
using System;

namespace Android.Util
{
    public static class Log
    {
        public static int Error(string tag, string msg)
        {
            return Write("E", tag, msg);
        }

        public static int Warn(string tag, string msg)
        {
            return Write("W", tag, msg);
        }

        public static int Info(string tag, string msg)
        {
            return Write("I", tag, msg);
        }

        static int Write(string priority, string tag, string msg)
        {
            // The return value is the length of this whole line, prefix included, in characters.
            // For example, Error("App", "x") gives "E/App: x", so it returns 8.
            var line = priority + "/" + tag + ": " + msg;
            Console.Error.WriteLine(line);
            return line.Length;
        }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip:
                    return value * metrics.Density;
                case ComplexUnitType.Sp:
                    return value * metrics.ScaledDensity;
                default:
                    return value;
            }
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }

        public float ScaledDensity { get; set; }

        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        public float Xdpi { get; set; }

        public float Ydpi { get; set; }
    }
}
