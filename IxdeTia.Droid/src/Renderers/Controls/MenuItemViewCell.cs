/*
 * A LinearLayout row that holds menu Text and Icon strings; it adds no behaviour.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace IxdeTia.Renderers.Controls
{
    public class MenuItemViewCell : LinearLayout
    {
        public string Text { get; set; }
        public string Icon { get; set; }
        public MenuItemViewCell(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MenuItemViewCell(Context context) : base(context) { }
    }
}
