/*
 * A LinearLayout with only the two standard view constructors, usable from layout XML.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace IxdeTia.Renderers.Controls
{
    public class LogbookCommentViewCell : LinearLayout
    {
        public LogbookCommentViewCell(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LogbookCommentViewCell(Context context) : base(context) { }

    }
}
