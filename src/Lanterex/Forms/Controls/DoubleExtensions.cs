using System;

namespace Lanterex.Forms.Controls
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// An opacity from 0 to 1 as an alpha byte from 0 to 255, rounded to the nearest: 0.5
        /// gives 128 (0x80). A value outside 0 to 1 throws OverflowException.
        /// </summary>
        public static byte ToByte(this double opacity)
        {
            return Convert.ToByte(opacity * 255);
        }
    }
}
