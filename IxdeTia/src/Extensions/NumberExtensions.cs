using System;

namespace IxdeTia.Extensions
{
    /// <summary>
    /// Number extensions. Useful for
    /// adding suffix of numbers ie. 1st, 2nd, 3rd.
    /// </summary>
    public static class NumberExtensions
    {
        /// <summary>
        /// Convert long number to suffix 1st, 2nd, 3rd...
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static string DisplayWithSuffix(this long num)
        {
            // Appends the ordinal suffix, e.g. 22 gives "22nd" and 111 gives "111th".
            return num.ToString() + num.Suffix();
        }
        /// <summary>
        /// Convert integer to suffix 1st, 2nd, 3rd...
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static string Suffix(this long num)
        {
            // The 11, 12 and 13 checks must come before the single-digit ones, or 112 would end up
            // as "112nd".
            if (num.ToString().EndsWith("11"))
                return "th";
            if (num.ToString().EndsWith("12"))
                return "th";
            if (num.ToString().EndsWith("13"))
                return "th";
            if (num.ToString().EndsWith("1"))
                return "st";
            if (num.ToString().EndsWith("2"))
                return "nd";
            if (num.ToString().EndsWith("3"))
                return "rd";
            return "th";
        }

        /// <summary>
        /// Takes one off the number, giving 0 rather than a negative number, e.g. 5 gives 4 and 0
        /// gives 0.
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static int ToZeroIfLess(this int num)
        {
            return num - 1 < 0 ? 0 : num - 1;
        }
    }
}
