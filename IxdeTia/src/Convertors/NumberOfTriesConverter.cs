using IxdeTia.DataViews;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class NumberOfTriesConverter : IValueConverter
    {
        /// <summary>
        /// The value is the chosen number of tries. True for "more than 3 tries" and "Project",
        /// the two choices that keep a count of attempts.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var tries = value as string;

            return tries == LogbookEntryView.MoreThanThreeTries || tries == LogbookEntryView.Project;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
