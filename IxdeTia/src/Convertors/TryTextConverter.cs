/*
 * Produces the ascent text for a ProblemView by passing its FirstAscender, NumberOfTries and
 * Attempts to AppSettings.AscentToDisplayText, which does the formatting. A null value gives null,
 * and ConvertBack is not supported.
 */
using IxdeTia.Convertors;
using IxdeTia.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class TryTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.IsNotNull())
            {
                var view = (DataViews.ProblemView)value;
                return AppSettings.AscentToDisplayText(view.FirstAscender, view.NumberOfTries, view.Attempts);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
