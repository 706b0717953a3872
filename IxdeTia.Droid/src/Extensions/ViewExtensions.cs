/*
 * Extension helpers that find the first view of a given type, either among a layout's direct
 * children or up a view's parent chain.
 */
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace IxdeTia.Extensions
{
    public static class ViewExtensions
    {
        public static T GetChild<T>(this LinearLayout layout) where T : class
        {
            T child = null;

            for (int i = 0; i < layout.ChildCount; i++)
            {
                child = layout.GetChildAt(i) as T;

                if (child.IsNotNull()) break;
            }

            return child;
        }

        public static T GetParent<T>(this View obj) where T : class
        {

            // Checks the view itself first and returns null once it reaches a parent that is not a
            // View.
            for (; obj != null; obj = obj.Parent as View)
            {
                var t = obj as T;
                if (t != null)
                    return t;
            }
            return null;
        }
    }
}
