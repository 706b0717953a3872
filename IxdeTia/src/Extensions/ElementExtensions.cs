/*
 * Walks up the element tree, starting with the element itself, and returns the nearest element of
 * type T, or null if there is none.
 */
using Xamarin.Forms;

namespace IxdeTia.Extensions
{
    public static class ElementExtensions
    {
        public static T GetRootParent<T>(this Element obj) where T : Element
        {
            var currentObj = obj;

            while (currentObj != null)
            {
                if (currentObj is T) return currentObj as T;

                currentObj = currentObj.Parent;
            }

            return default(T);
        }
    }
}
