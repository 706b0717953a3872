/*
 * Returns true when the bound value names the same Sort member as the converter parameter, and
 * false otherwise or when the value is null. Both are parsed by name with Enum.Parse, so each must
 * be a Sort member or a string whose text matches one.
 */
using IxdeTia.Extensions;
using IxdeTia.Shared;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class SortConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.IsNotNull())
            {
                Sort sortBy = (Sort)Enum.Parse(typeof(Sort), value.ToString());
                Sort enumParameter = (Sort)Enum.Parse(typeof(Sort), parameter.ToString());

                return sortBy == enumParameter ? true : false;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
