/*
 * A LinearLayout with only the standard constructors, so layout XML can inflate it.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace IxdeTia.Renderers.Controls
{
    public class LogbookDateViewCell :LinearLayout
    {
        public LogbookDateViewCell(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LogbookDateViewCell(Context context) : base(context) { }
    }
}
