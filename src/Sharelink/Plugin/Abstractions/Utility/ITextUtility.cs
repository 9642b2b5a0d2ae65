using System;

namespace Sharelink.Plugin.Abstractions.Utility
{
    /// <summary>
    /// Text measuring.
    /// </summary>
    public interface ITextUtility
    {
        /// <summary>
        /// Returns (width, height) of the text in pixels.
        /// </summary>
        Tuple<double, double> GetTextSize(string text, double maxWidth, double fontSize = 0, string fontName = null);
    }
}
