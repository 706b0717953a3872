/*
 * Bindable holder for one ranking view, for the cell's template or renderer to bind to.
 */
using IxdeTia.DataViews;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    /// <summary>
    /// Row of one climber's ranking.
    /// </summary>
    public class MoonRankingViewCell : MoonBaseViewCell
    {
        /// <summary>
        /// Registered under "Ranking", which bindings must match; one-way and null by default.
        /// </summary>
        public static readonly BindableProperty RankingProperty =
            BindableProperty.Create("Ranking", typeof(RankingView), typeof(MoonRankingViewCell), null, BindingMode.OneWay,
                                    null, null);

        public RankingView Ranking
        {
            get { return (RankingView)GetValue(RankingProperty); }
            set { SetValue(RankingProperty, value); }
        }
    }
}
