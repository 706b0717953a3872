using IxdeTia.DataViews;
using IxdeTia.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    /// <summary>
    /// Shows how the climber logged a problem, or with the parameter "Grade" the grade they gave
    /// it.
    /// </summary>
    public class LogbookConverter : IValueConverter
    {
        private const string NotLogged = "Not in your logbook";

        /// <summary>
        /// The value must be a ProblemView; null gives null. Without a parameter the text is the
        /// ascent, e.g. "Flashed (05 Mar 2021)"; with "Grade" it is the climber's own grade.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var view = value as ProblemView;

            if (view.IsNull())
                return null;

            if (parameter?.ToString() == "Grade")
                return view.MyGrade.IsNotEmpty() ? view.MyGrade : NotLogged;

            var ascent = AppSettings.AscentToDisplayText(view.FirstAscender, view.NumberOfTries, view.Attempts);

            if (ascent.IsEmpty())
                return NotLogged;

            return view.LogbookDateClimbed.HasValue ? $"{ascent} ({view.LogbookDateClimbed.Value:dd MMM yyyy})" : ascent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
