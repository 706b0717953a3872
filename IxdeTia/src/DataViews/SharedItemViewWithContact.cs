/*
 * Extends an int-keyed share item with its contact and message text.
 */
using IxdeTia.Shared.Views;

namespace IxdeTia.DataViews
{
    public class SharedItemViewWithContact : ShareView<int>
    {
        public ContactView ContactView { get; set; }

        public string MessageString { get; set; }

    }
}
