/*
 * Returns the bound value unchanged in every case, so a binding through it behaves as if no
 * converter were set. A MoonTimerView is detected but not altered, and ConvertBack is not
 * supported.
 */
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class TimerTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            MoonTimerView moonTimer = value as MoonTimerView;

            if (moonTimer.IsNotNull())
            {

            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
