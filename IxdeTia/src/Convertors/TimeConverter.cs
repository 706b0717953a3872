/*
 * Turns a boxed TimeSpan into text from its Minutes and Seconds parts. For example, 90 seconds
 * gives "1 minutes and 30 seconds", 45 seconds gives "45 seconds", and 60 seconds gives "1
 * minutes".
 */
using IxdeTia.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class TimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan timeSpan = (TimeSpan)value;
            var result = string.Empty;

            // Hours and days are not shown, so 1 hour 5 minutes gives "5 minutes", and a zero span
            // gives an empty string.
            if (timeSpan.Minutes > 0)
            {
                result = $"{timeSpan.Minutes} minutes";
            }

            if (timeSpan.Seconds > 0)
            {
                if (result.IsNotEmpty())
                {
                    result += " and ";
                }

                result += $"{timeSpan.Seconds} seconds";
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
