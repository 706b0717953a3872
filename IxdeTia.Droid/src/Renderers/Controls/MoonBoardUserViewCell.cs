/*
 * A user row that holds a MoonBoardUserView. Its IsSelected setter swaps between the selected and
 * unselected background drawables, and SetBackgroundColor colours the inner itemContainer instead
 * of the row. IsSelected is virtual so subclasses can override it.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using IxdeTia.Shared.Views;

namespace IxdeTia.Renderers.Controls
{
    public class MoonBoardUserViewCell : LinearLayout
    {
        bool isSelected;

        public MoonBoardUserView MoonBoardUser { get; set; }

        public MoonBoardUserViewCell(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public MoonBoardUserViewCell(Context context) : base(context) { }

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
            // This requires itemContainer in the inflated layout; otherwise the lookup is null and
            // the call throws.
            FindViewById<LinearLayout>(Resource.Id.itemContainer).SetBackgroundColor(color);
        }
    }
}
