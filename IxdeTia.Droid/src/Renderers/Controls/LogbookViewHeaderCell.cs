/*
 * A LinearLayout that holds a LogbookEntryView in its Logbook property; it adds no drawing or
 * behaviour.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using IxdeTia.DataViews;
using IxdeTia.Extensions;

namespace IxdeTia.Renderers.Controls
{
    public class LogbookViewHeaderCell : LinearLayout
    {
        public LogbookEntryView Logbook { get; set; }
        public LogbookViewHeaderCell(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LogbookViewHeaderCell(Context context) : base(context) { }
    }
}
