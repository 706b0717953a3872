/*
 * A FriendViewCell whose IsSelected override keeps its own flag and always applies the unselected
 * background, whatever value is set. It bypasses the base setter's check image and selected
 * drawable.
 */
using Android.Content;
using Android.Util;
using Xamarin.Forms;

namespace IxdeTia.Renderers.Controls
{
    public class SetterViewCell : FriendViewCell
    {
        bool isSelected;
        public SetterViewCell(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public SetterViewCell(Context context) : base(context) { }

        public override bool IsSelected
        {
            get{
                return isSelected;
            }
            // The base class's private flag is separate, so only this field tracks the value.
            set{
                isSelected = value;
                SetBackgroundResource(Resource.Drawable.cell_item_unselected);
            }
        }
    }
}
