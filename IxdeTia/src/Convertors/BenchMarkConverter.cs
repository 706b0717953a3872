using IxdeTia.DataViews;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class BenchMarkConverter : IValueConverter
    {
        /// <summary>
        /// True when the value is a benchmark ProblemView, for example to show the benchmark icon;
        /// null or any other value gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as ProblemView)?.IsBenchmark == true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
