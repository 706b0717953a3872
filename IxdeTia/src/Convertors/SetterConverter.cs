/*
 * One-way converter for a setter label. A SetterView gives its SetBy text, and null gives the
 * fixed text "ALL SETTERS". Any other type fails the cast, and ConvertBack is not supported.
 */
using IxdeTia.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class SetterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.IsNotNull())
            {
                return ((DataViews.SetterView)value).SetBy;
            }
            return "ALL SETTERS";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
