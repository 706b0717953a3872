/*
 * A selectable row whose IsSelected setter shows or hides the doneView check image and swaps
 * between the selected and unselected background drawables. IsSelected is virtual so subclasses
 * can replace that behaviour. SetBackgroundColor paints the inner itemContainer instead of the row
 * itself.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace IxdeTia.Renderers.Controls
{
    public class FriendViewCell : LinearLayout
    {
        bool isSelected;

        public FriendViewCell(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FriendViewCell(Context context) : base(context) { }

        public virtual bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                // Invisible rather than Gone keeps the image's space, so the row's content does
                // not shift when selection changes.
                ToggleSelected(value ? ViewStates.Visible : ViewStates.Invisible);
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
            // The inflated layout must contain an itemContainer; if it does not, FindViewById
            // returns null and this call throws.
            FindViewById<LinearLayout>(Resource.Id.itemContainer).SetBackgroundColor(color);
        }


        void ToggleSelected(ViewStates visibility = ViewStates.Visible)
        {
            FindViewById<ImageView>(Resource.Id.doneView).Visibility = visibility;
        }
    }

}
