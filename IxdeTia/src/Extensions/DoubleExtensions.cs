/*
 * Formats a duration in seconds as English text in minutes and seconds, choosing singular or
 * plural words.
 */
namespace IxdeTia.Extensions
{
    public static class DoubleExtensions
    {
        public static string TimeValueToElementText(this double value)
        {
            if (value >= 60)
            {
                // The cast drops the fraction before splitting, so 125.7 gives "2 minutes and 5
                // seconds".
                var seconds = (int)value % 60;
                var minutes = (int)value / 60;
                if (seconds == 0)
                {
                    return $"{minutes} {(minutes > 1 ? "minutes" : "minute")}";
                }
                else
                {
                    return $"{minutes} {(minutes > 1 ? "minutes" : "minute")} and {seconds} {(seconds > 1 ? "seconds" : "second")}";
                }
            }
            else if (value < 60)
            {
                // Below 60 the value prints unrounded, so 30.5 gives "30.5 seconds" and 0 gives "0
                // second".
                return $"{value} {(value > 1 ? "seconds" : "second")}";
            }
            return $"{value} {(value > 1 ? "minutes" : "minute")}";
        }
    }
}
