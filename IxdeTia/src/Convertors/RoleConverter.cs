using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class RoleConverter : IValueConverter
    {
        public const string AdminRole = "Admin";

        /// <summary>
        /// True for the administrator role (compared without case), which may edit and delete
        /// published problems; any other role or none gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Equals(value as string, AdminRole, StringComparison.OrdinalIgnoreCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
