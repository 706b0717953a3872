/*
 * Gives the cell a bindable LogbookEntry property so a list template can hand it a
 * LogbookEntryView.
 */
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonLogbookEntryViewCell : MoonBaseViewCell
    {
    public static readonly BindableProperty LogbookEntryProperty =
            BindableProperty.Create(nameof(LogbookEntry), typeof(DataViews.LogbookEntryView), typeof(MoonLogbookEntryViewCell));

        public DataViews.LogbookEntryView LogbookEntry
        {
            // This returns null until a value is bound, since the property is created without a
            // default.
            get { return (DataViews.LogbookEntryView)GetValue(LogbookEntryProperty); }
            set { SetValue(LogbookEntryProperty, value); }
        }
    }
}
