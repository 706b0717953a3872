using IxdeTia.Extensions;
using IxdeTia.Helpers;
using IxdeTia.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class RepToColorConverter : IValueConverter
    {
        /// <summary>
        /// The value is the chart data of the repetitions climbed. Green when they reach the
        /// repetitions the assessment expects, red when they fall short; orange while no result
        /// is known.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var repetitions = (value as IEnumerable<ChartView>)?.FirstOrDefault();
            var result = App.IsLoaded<AssessementViewModel>() ? App.Locator.Assessment.AssessmentResult : null;

            if (repetitions.IsNull() || result.IsNull())
                return AppSettings.MoonOrangeColor;

            return repetitions.Value >= result.ExpectedRepetitions ? Color.Green : Color.Red;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
