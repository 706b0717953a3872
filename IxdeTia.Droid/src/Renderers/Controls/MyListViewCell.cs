/*
 * A LinearLayout row that holds a selection flag. Its IsSelected setter only stores the value and
 * does not touch Android's Selected state.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using IxdeTia.DataViews;

namespace IxdeTia.Renderers.Controls
{
    public class MyListViewCell : LinearLayout
    {
        bool isSelected;
        public MyListViewCell(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MyListViewCell(Context context) : base(context) { }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            // Because Selected is not set, changing this does not change how the row looks.
            set
            {
                isSelected = value;
            }
        }
    }
}
