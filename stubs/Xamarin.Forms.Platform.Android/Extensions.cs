// Stand-in for Xamarin.Forms.Platform.Android: the extension methods that the app's renderers
// use (Color.ToAndroid, Context.ToPixels, Font.ToScaledPixel).
using System;
using AColor = Android.Graphics.Color;
using AContext = Android.Content.Context;

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self)
        {
            return new AColor(Channel(self.R), Channel(self.G), Channel(self.B), Channel(self.A));
        }

        static byte Channel(double value)
        {
            return (byte)Math.Round(255 * Math.Clamp(value, 0, 1));
        }
    }

    public static class ContextExtensions
    {
        /// <summary>Device-independent units to pixels at the display's density.</summary>
        public static float ToPixels(this AContext self, double dp)
        {
            return (float)Math.Round(dp * self.Resources.DisplayMetrics.Density);
        }
    }

    public static class FontExtensions
    {
        /// <summary>The font's size (a named size as Android gives it; 14 for the default font).</summary>
        public static float ToScaledPixel(this Font self)
        {
            if (self.IsDefault)
            {
                return 14f;
            }
            if (self.UseNamedSize)
            {
                return (float)Device.GetNamedSize(self.NamedSize, typeof(Label), false);
            }
            return (float)self.FontSize;
        }
    }
}
