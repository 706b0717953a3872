/*
 * Returns true when a bound FluentValidation failure list has no failure for the property named by
 * the parameter, and a null list also gives true. For example, a list with a Name failure and the
 * parameter "Name" gives false.
 */
using FluentValidation.Results;
using IxdeTia.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class ValidationFailureConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.IsNotNull())
            {
                return !(value as IList<ValidationFailure>).Any(it => it.PropertyName == parameter.ToString());
            }

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
