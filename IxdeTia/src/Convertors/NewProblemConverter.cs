using IxdeTia.Extensions;
using IxdeTia.ViewModels;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class NewProblemConverter : IValueConverter
    {
        /// <summary>
        /// The value is the page's view model. True while its problem is new (no local Id yet), so
        /// choices that only apply when creating are shown; false when an existing problem is
        /// edited.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var problem = (value as BaseViewModel)?.CurrentProblem;

            return problem.IsNull() || problem.Id <= 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
