using IxdeTia.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class NullVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// True when there is something to show: a non-null value, and for text a non-empty one.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string text)
                return text.IsNotEmpty();

            return value.IsNotNull();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
