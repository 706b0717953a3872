/*
 * A LinearLayout header that holds an ExpandableCollection of LocationView in LocationGroup; it
 * adds no drawing or behaviour.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using IxdeTia.DataViews;
using IxdeTia.Helpers;

namespace IxdeTia.Renderers.Controls
{
    public class HoldsetHeaderViewCell : LinearLayout
    {
        public ExpandableCollection<LocationView> LocationGroup { get; set; }
        public HoldsetHeaderViewCell(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public HoldsetHeaderViewCell(Context context) : base(context) { }

    }
}
