/*
 * Empty ContentView subclass whose constructor adds no content or behavior.
 */
using Xamarin.Forms;


namespace IxdeTia.UI
{
    public class MoonLoginView : ContentView
    {
        public MoonLoginView()
        {
        }
    }
}
