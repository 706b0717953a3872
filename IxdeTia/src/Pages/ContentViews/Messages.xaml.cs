/*
 * Content view whose constructor builds its controls from the paired XAML markup.
 */
using IxdeTia.ViewModels;
using Xamarin.Forms;

namespace IxdeTia.Pages.ContentViews
{
    public partial class Messages : ContentView
    {
        public Messages()
        {
            InitializeComponent();
        }
    }
}
