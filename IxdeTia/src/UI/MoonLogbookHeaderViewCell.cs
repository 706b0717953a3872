using IxdeTia.DataViews;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    /// <summary>
    /// Header row of one climbing day of the logbook: the date and how many problems were logged.
    /// </summary>
    public class MoonLogbookHeaderViewCell : MoonBaseViewCell
    {
        public static readonly BindableProperty LogbookProperty =
            BindableProperty.Create("Logbook", typeof(LogbookSummaryView), typeof(MoonLogbookHeaderViewCell), null, BindingMode.OneWay,
                                    null, null);

        public LogbookSummaryView Logbook
        {
            get { return (LogbookSummaryView)GetValue(LogbookProperty); }
            set { SetValue(LogbookProperty, value); }
        }
    }
}
