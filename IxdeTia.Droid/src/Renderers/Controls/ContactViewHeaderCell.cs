/*
 * A LinearLayout that holds a MoonBoardContactGroup in its Group property for the code that binds
 * it; it adds no drawing or behaviour of its own.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using IxdeTia.ViewModels;

namespace IxdeTia.Renderers.Controls
{
    public class ContactViewHeaderCell : LinearLayout
    {
        public MoonBoardContactGroup Group { get; set; }
        public ContactViewHeaderCell(Context context, IAttributeSet attrs) : base(context, attrs){ }
        public ContactViewHeaderCell(Context context) : base(context) {}
    }
}
