/*
 * Converts a bound number to int and formats it with the DisplayWithSuffix extension, passing null
 * through unchanged. ConvertBack returns only the int conversion of the value it receives.
 */
using IxdeTia.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class SuffixConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.IsNull()) return value;
            return value.ToInt32().DisplayWithSuffix();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToInt32();
        }
    }
}
