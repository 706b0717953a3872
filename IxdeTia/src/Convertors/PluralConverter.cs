using IxdeTia.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class PluralConverter : IValueConverter
    {
        /// <summary>
        /// A count with its noun, singular or plural, e.g. "1 repetition", "5 repetitions". The
        /// noun is the parameter, "problem" when none is given.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var noun = parameter?.ToString();

            return AppSettings.CountToDisplayText(value.ToInt32(), noun.IsNotEmpty() ? noun : "problem");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
