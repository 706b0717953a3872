using System;

namespace IxdeTia.Extensions
{
    /// <summary>
    /// DateTime extensions. Useful for
    /// handling null objects.
    /// </summary>
    public static class DateExtensions
    {
        /// <summary>
        /// Converts object to Nullable DateTime.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DateTime? ToNullableDateTime(this object value)
        {
            // Only a boxed DateTime converts; any other type, including DateTimeOffset or a date
            // string, yields null rather than throwing.
            if (value.IsNull() || value.GetType() != typeof(DateTime))
                return null;

            return (DateTime)value;
        }

        /// <summary>
        /// Converts object to Nullable DateTime.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DateTime? ToOffset(this object value)
        {
            // Same rule as ToNullableDateTime: only a boxed DateTime passes, everything else
            // yields null.
            if (value.IsNull() || value.GetType() != typeof(DateTime))
                return null;

            return (DateTime)value;
        }

        /// <summary>
        /// Converts model to C# DateTime or
        /// uses current date if object is null.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DateTime ToCurrentDateTimeIfNull(this object value)
        {
            // Null falls back to local now; a non-null value that is not a boxed DateTime throws
            // on the cast below.
            if (value.IsNull())
                value = DateTime.Now;

            return (DateTime)value;
        }

        /// <summary>
        /// Converts UTC ticks to C# DateTimeOffset or
        /// uses current date if object is null.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DateTimeOffset ToCurrentDateTimeOffsetIfNull(this object value)
        {
            if (value.IsNull())
                return DateTimeOffset.Now;

            // The value is read as ticks and marked UTC, so 0 gives 0001-01-01 00:00 UTC with a
            // zero offset.
            return new DateTimeOffset(new DateTime(value.ToInt64(), DateTimeKind.Utc));
        }

        public static string ToNullableString(this DateTimeOffset? value)
        {
            if (value.IsNull())
                return null;

            return value.ToString();
        }

        /// <summary>
        /// Null gives 0 rather than an exception.
        /// </summary>
        public static long ToTicks(this DateTimeOffset? date)
        {
            if (date.IsNull())
            {
                return 0;
            }
            else
            {
                // Adds the offset to the UTC ticks, giving the local wall-clock time as ticks; for
                // 10:00 at +02:00, UTC 08:00 plus 2 hours gives 10:00 in ticks.
                return date.Value.UtcTicks + date.Value.Offset.Ticks;
            }

        }
    }
}
