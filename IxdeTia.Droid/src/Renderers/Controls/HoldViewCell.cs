/*
 * A LinearLayout row that holds a LocationView and a selection flag; setting IsSelected also sets
 * Android's Selected state, so selector drawables reflect it.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using Xamarin.Forms;

namespace IxdeTia.Renderers.Controls
{
    public class HoldViewCell : LinearLayout
    {
        bool isSelected;
        public LocationView Location { get; set; }
        public HoldViewCell(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public HoldViewCell(Context context) : base(context) { }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            // Both the field and Selected are updated, so the getter and the drawn state agree.
            set
            {
                isSelected = value;
                Selected = value;
            }
        }
    }
}
