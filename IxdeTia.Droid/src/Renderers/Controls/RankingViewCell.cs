/*
 * A LinearLayout row that holds a RankingView and a plain IsSelected auto-property, which has no
 * visual effect.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using IxdeTia.DataViews;
using Xamarin.Forms;

namespace IxdeTia.Renderers.Controls
{
    public class RankingViewCell : LinearLayout
    {
        public RankingView Ranking { get; set; }
        public RankingViewCell(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RankingViewCell(Context context) : base(context) { }
        public bool IsSelected { get; set; }
    }
}
