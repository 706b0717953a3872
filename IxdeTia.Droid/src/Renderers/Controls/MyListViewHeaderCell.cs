/*
 * A LinearLayout header that holds a MyListView in its MyList property; it adds no drawing or
 * behaviour.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using IxdeTia.DataViews;
using IxdeTia.Extensions;

namespace IxdeTia.Renderers.Controls
{
    public class MyListViewHeaderCell : LinearLayout
    {
        public MyListView MyList { get; set; }
        public MyListViewHeaderCell(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MyListViewHeaderCell(Context context) : base(context) { }
    }
}
