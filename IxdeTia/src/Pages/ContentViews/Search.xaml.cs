/*
 * Code-behind for a Xamarin.Forms view whose layout is defined in XAML.
 */
using Xamarin.Forms;

namespace IxdeTia.Pages.ContentViews
{
    public partial class Search : ContentView
    {
        public Search()
        {
            // Builds the XAML content; named elements are null until this runs.
            this.InitializeComponent();
        }
    }
}
