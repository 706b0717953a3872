using IxdeTia.DataViews;
using IxdeTia.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class LogbookDetailsConverter : IValueConverter
    {
        /// <summary>
        /// The value is the chosen number of tries. True for an ascent, so its rating and grade
        /// can be given; false when nothing is chosen or for a project, which was not climbed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var tries = (value as string)?.Trim();

            return tries.IsNotEmpty() && tries != LogbookEntryView.Project;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
