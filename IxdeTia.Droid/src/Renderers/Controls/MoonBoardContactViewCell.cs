/*
 * A contact row that holds a ContactView. Its IsSelected setter swaps between the selected and
 * unselected background drawables, and SetBackgroundColor paints the inner itemContainer instead
 * of the row. IsSelected is virtual so subclasses can change it.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using IxdeTia.DataViews;

namespace IxdeTia.Renderers.Controls
{
    public class MoonBoardContactViewCell : LinearLayout
    {
        bool isSelected;

        public ContactView MoonBoardContact { get; set; }

        public MoonBoardContactViewCell(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public MoonBoardContactViewCell(Context context) : base(context) { }

        public virtual bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                if (isSelected){
                    SetBackgroundResource(Resource.Drawable.cell_item_selected);
                }
                else{
                    SetBackgroundResource(Resource.Drawable.cell_item_unselected);
                }
            }
        }

        public override void SetBackgroundColor(Color color)
        {
            // The inflated layout must contain an itemContainer, or FindViewById returns null and
            // this throws.
            FindViewById<LinearLayout>(Resource.Id.itemContainer).SetBackgroundColor(color);
        }
    }
}
