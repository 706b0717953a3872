/*
 * Exposes one comment view as a bindable property for the cell's template or renderer to bind to;
 * the cell holds the data and draws nothing itself.
 */
using IxdeTia.DataViews;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    /// <summary>
    /// Row of another climber's logbook comment on a problem.
    /// </summary>
    public class MoonLogbookCommentViewCell : MoonBaseViewCell
    {
        /// <summary>
        /// Null until a value is bound; changes flow only from the source to the cell.
        /// </summary>
        public static readonly BindableProperty LogbookCommentProperty =
            BindableProperty.Create("LogbookComment", typeof(LogbookCommentView), typeof(MoonLogbookCommentViewCell), null, BindingMode.OneWay,
                                    null, null);

        public LogbookCommentView LogbookComment
        {
            get { return (LogbookCommentView)GetValue(LogbookCommentProperty); }
            set { SetValue(LogbookCommentProperty, value); }
        }
    }
}
