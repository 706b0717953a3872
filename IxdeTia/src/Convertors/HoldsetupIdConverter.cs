using IxdeTia.Extensions;
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class HoldsetupIdConverter : IValueConverter
    {
        /// <summary>
        /// The value is a hold setup's ApiId, as an assessment stores it; gives that setup's
        /// description, or an empty text when no local setup has the id.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var apiId = value.ToInt32();
            var holdsetup = App.Holdsetups?.FirstOrDefault(it => it.ApiId == apiId);

            return holdsetup.IsNotNull() ? holdsetup.Description : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
