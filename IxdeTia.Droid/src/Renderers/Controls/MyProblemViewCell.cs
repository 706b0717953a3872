/*
 * A LinearLayout row that holds a ProblemView and a selection flag; setting IsSelected also sets
 * Android's Selected state, so selector drawables reflect the choice.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using IxdeTia.DataViews;
using Xamarin.Forms;

namespace IxdeTia.Renderers.Controls
{
    public class MyProblemViewCell : LinearLayout
    {
        bool isSelected;
        public ProblemView Problem { get; set; }
        public MyProblemViewCell(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MyProblemViewCell(Context context) : base(context) { }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            // Keeping its own field lets the getter return exactly the value last set here.
            set
            {
                isSelected = value;
                Selected = value;
            }
        }
    }
}
