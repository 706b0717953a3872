/*
 * A LinearLayout row that holds a HoldsetupView and a selection flag; setting IsSelected also sets
 * Android's Selected state, so state-based drawables on the row update.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using IxdeTia.DataViews;
using Xamarin.Forms;

namespace IxdeTia.Renderers.Controls
{
    public class HoldsetupViewCell : LinearLayout
    {
        bool isSelected;
        public HoldsetupView HoldsetupView { get; set; }

        public HoldsetupViewCell(Context context, IAttributeSet attrs) : base(context, attrs){}

        public HoldsetupViewCell(Context context) : base(context){}

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            // The field is written before Selected, so a redraw triggered by Selected already sees
            // the new flag.
            set
            {
                isSelected = value;
                this.Selected = value;
            }
        }
    }
}
