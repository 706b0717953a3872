/*
 * Maps a numeric value to the grade string at that index in GradeView.All.
 */
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class ValueToGradeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var index = value.ToInt32();
                // With five grades, 4 gives the last grade and 5 gives an empty string. An index
                // that the list rejects with ArgumentOutOfRangeException also gives an empty
                // string.
                if (index <= GradeView.All.Count - 1)
                {
                    return GradeView.All[index];
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                return string.Empty;
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
