using IxdeTia.Extensions;
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class ConfigurationIdConverter : IValueConverter
    {
        /// <summary>
        /// The value is a board configuration id; gives that configuration's description (the
        /// board angle), or an empty text when no hold setup lists the id.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var id = value.ToInt32();
            var configuration = App.Holdsetups?
                .Where(it => it.MoonBoardConfigurations.IsNotNull())
                .SelectMany(it => it.MoonBoardConfigurations)
                .FirstOrDefault(it => it.Id == id);

            return configuration.IsNotNull() ? configuration.Description : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
