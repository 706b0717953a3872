/*
 * Formats a TimeSpan as minutes and seconds, and tests whether it is zero.
 */
using System;

namespace IxdeTia.Extensions
{
    public static class TimeSpanExtensions
    {
        public static string ToTimerFormat(this TimeSpan value)
        {
            // Hours are dropped: 1 h 2 min 5 s gives 02:05.
            return value.ToString("mm\\:ss");
        }

        public static bool IsNotZero(this TimeSpan value)
        {
            return value != TimeSpan.Zero;
        }
    }
}
