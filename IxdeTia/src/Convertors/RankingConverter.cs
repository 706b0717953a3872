using IxdeTia.DataViews;
using IxdeTia.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class RankingConverter : IValueConverter
    {
        /// <summary>
        /// The climber's own ranking as one line, e.g. "YOUR RANKING: 21st, 12,345 pts, 40
        /// problems"; null (not loaded yet) gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var ranking = value as RankingView;

            if (ranking.IsNull())
                return null;

            return $"YOUR RANKING: {ranking.GlobalRanking.DisplayWithSuffix()}, {ranking.Score.ToString("n0")} pts, {AppSettings.CountToDisplayText(ranking.Total)}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
