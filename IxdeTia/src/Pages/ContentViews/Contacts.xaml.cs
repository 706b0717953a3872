/*
 * Xamarin.Forms view whose layout and children are defined in its XAML markup.
 */
using IxdeTia.UI;
using IxdeTia.ViewModels;
using Xamarin.Forms;

namespace IxdeTia.Pages.ContentViews
{
    public partial class Contacts : ContentView
    {
        public Contacts ()
        {
            InitializeComponent ();
        }
    }
}
