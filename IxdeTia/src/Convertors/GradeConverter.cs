using IxdeTia.DataViews;
using IxdeTia.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class GradeConverter : IValueConverter
    {
        /// <summary>
        /// The value must be a ProblemView; gives its grade, noting a regrade, e.g. "7A
        /// (upgraded)". Null gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var view = value as ProblemView;

            if (view.IsNull())
                return null;

            if (view.Upgraded)
                return $"{view.Grade} (upgraded)";

            if (view.Downgraded)
                return $"{view.Grade} (downgraded)";

            return view.Grade;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
