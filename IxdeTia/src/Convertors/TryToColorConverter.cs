/*
 * Returns AppSettings.AscentToColor() for every input and ignores both the bound value and the
 * parameter. The color changes only when the binding re-evaluates and that method returns
 * something new.
 */
using IxdeTia.Convertors;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class TryToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return AppSettings.AscentToColor();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
