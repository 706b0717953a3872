using IxdeTia.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class IntConverter : IValueConverter
    {
        /// <summary>
        /// Shows a number as text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToInt32().ToString();
        }

        /// <summary>
        /// Reads the edited text back as a number; text that is not a number gives 0.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToInt32();
        }
    }
}
