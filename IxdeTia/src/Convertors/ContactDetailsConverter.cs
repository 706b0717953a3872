using IxdeTia.Extensions;
using IxdeTia.Shared.Views;
using IxdeTia.ViewModels;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class ContactDetailsConverter : IValueConverter
    {
        /// <summary>
        /// True when the directory entry has a web address, an email or a telephone number. The
        /// value is the entry itself or the directory view model holding the selected entry.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as MoonBoardDirectoryView ?? (value as MoonBoardDirectoryViewModel)?.SelectedMoonBoardDirectoryItem;

            if (item.IsNull())
                return false;

            return item.Url.IsNotEmpty() || item.Email.IsNotEmpty() || item.Telephone.IsNotEmpty();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
