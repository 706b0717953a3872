/*
 * Formats a colour as a #RRGGBB hex string; alpha is dropped.
 */
using System;
using Xamarin.Forms;

namespace IxdeTia.Extensions
{
    public static class ColorExtensions
    {

        /// <summary>
        /// Each channel in 0..1 is scaled to 0..255 and rounded; e.g. R 1, G 0.5, B 0 gives
        /// #FF8000.
        /// </summary>
        public static string ToHex(this Color value)
        {
            byte r = DoubleToColorByte(value.R);
            byte g = DoubleToColorByte(value.G);
            byte b = DoubleToColorByte(value.B);

            return "#" + r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
        }

        private static Byte DoubleToColorByte(double val)
        {
            return Convert.ToByte(val * 255);
        }
    }
}
