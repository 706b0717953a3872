/*
 * A LinearLayout row that holds one LogbookEntryView and a selection flag. The logbook adapter
 * inflates it, binds LogbookEntry, and sets IsSelected to true when the row is tapped.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using IxdeTia.DataViews;

namespace IxdeTia.Renderers.Controls
{
    public class LogbookViewCell : LinearLayout
    {
        bool isSelected;
        public LogbookEntryView LogbookEntry { get; set; }
        public LogbookViewCell(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LogbookViewCell(Context context) : base(context) { }
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            // Also sets Android's Selected state, so selector drawables show the tap.
            set
            {
                isSelected = value;
                Selected = value;
            }
        }

        /// <summary>
        /// Sets the visibility of the doneView image; the argument defaults to Visible.
        /// </summary>
        void ToggleSelected(ViewStates visibility = ViewStates.Visible)
        {
            FindViewById<ImageView>(Resource.Id.doneView).Visibility = visibility;
        }
    }
}
