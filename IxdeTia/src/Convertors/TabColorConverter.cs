/*
 * Picks a tab color from a bound flag. True gives AppSettings.MoonOrangeColor, false gives
 * AppSettings.MoonLightGreyColor, and null is returned unchanged. ConvertBack is not supported.
 */
using IxdeTia.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class TabColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.IsNull()) return value;

            return value.ToBool() ? AppSettings.MoonOrangeColor : AppSettings.MoonLightGreyColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
