using IxdeTia.DataViews;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    /// <summary>
    /// Row of one climbing day of the logbook, for picking a date to filter by.
    /// </summary>
    public class MoonLogbookDateViewCell : MoonBaseViewCell
    {
        public static readonly BindableProperty LogbookSummaryProperty =
            BindableProperty.Create("LogbookSummary", typeof(LogbookSummaryView), typeof(MoonLogbookDateViewCell), null, BindingMode.OneWay,
                                    null, null);

        public LogbookSummaryView LogbookSummary
        {
            get { return (LogbookSummaryView)GetValue(LogbookSummaryProperty); }
            set { SetValue(LogbookSummaryProperty, value); }
        }
    }
}
