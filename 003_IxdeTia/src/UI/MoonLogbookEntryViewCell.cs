using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonLogbookEntryViewCell : ViewCell
    {
    /// <summary>
    /// With no default value, this stays null until the binding supplies an entry.
    /// </summary>
    public static readonly BindableProperty LogbookEntryProperty =
            BindableProperty.Create(nameof(LogbookEntry), typeof(Moonboard.Models.LogbookEntry), typeof(MoonLogbookEntryViewCell));

        public Moonboard.Models.LogbookEntry LogbookEntry
        {
            get { return (Moonboard.Models.LogbookEntry)GetValue(LogbookEntryProperty); }
            set { SetValue(LogbookEntryProperty, value); }
        }
    }
}
