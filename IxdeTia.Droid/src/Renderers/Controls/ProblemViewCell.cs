/*
 * A LinearLayout row that holds a ProblemView and a selection flag; setting IsSelected also sets
 * Android's Selected state, so state-based drawables update.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using IxdeTia.DataViews;
using Xamarin.Forms;

namespace IxdeTia.Renderers.Controls
{
    public class ProblemViewCell : LinearLayout
    {
        bool isSelected;
        public ProblemView Problem { get; set; }
        public ProblemViewCell(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProblemViewCell(Context context) : base(context) { }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            // The field and Selected are written together, so the getter and the drawn state stay
            // the same.
            set
            {
                isSelected = value;
                Selected = value;
            }
        }
    }
}
