using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.UI;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class RatingConverter : IValueConverter
    {
        /// <summary>
        /// Builds a read-only star view showing the problem's rating, for a ContentView's Content;
        /// null gives no view.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var view = value as ProblemView;

            if (view.IsNull())
                return null;

            return new MoonRatingView
            {
                Rating = view.UserRating,
                StarSize = 20,
                InputTransparent = true,
                HorizontalOptions = LayoutOptions.Start
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
