/*
 * A LinearLayout row that holds a MoonBoardDirectoryView and a selection flag; setting IsSelected
 * also sets Android's Selected state, so selector drawables on the row redraw.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using IxdeTia.Shared.Views;

namespace IxdeTia.Renderers.Controls
{
    public class DirectoryItemViewCell : LinearLayout
    {
        bool isSelected;
        public MoonBoardDirectoryView MoonBoardDirectoryItem { get; set; }

        public DirectoryItemViewCell(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public DirectoryItemViewCell(Context context) : base(context) { }

        /// <summary>
        /// The flag is also kept in a field, so the getter returns the last value set here.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                Selected = value;
            }
        }
    }
}
