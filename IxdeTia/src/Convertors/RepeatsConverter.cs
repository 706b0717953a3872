/*
 * Turns a bound repeat count into display text, such as "3 repeats", through the same AppSettings
 * helper used elsewhere so the wording matches.
 */
using IxdeTia.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class RepeatsConverter : IValueConverter
    {
        /// <summary>
        /// A repeat count as text, e.g. "3 repeats".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is read as a number first, so a count bound as another type still reaches
            // RepeatsToDisplayText as an int.
            return AppSettings.RepeatsToDisplayText(value.ToInt32());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
