/*
 * Returns false only when the value is a ProblemView with HasBetaVideo set. It returns true for
 * null, for any other type, and for problems without a beta video. ConvertBack is not supported.
 */
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class VideoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.IsNotNull())
            {
                var yourself = value as ProblemView;

                if (yourself.IsNull()) return true;

                if (yourself.HasBetaVideo)
                {
                    return false;
                }
            }

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
