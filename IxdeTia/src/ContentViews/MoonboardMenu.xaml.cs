/*
 * Code-behind for a XAML menu view that derives from MoonView, with its markup compiled at build
 * time.
 */
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoonboardMenu : MoonView
    {
        public MoonboardMenu()
        {
            // Builds the XAML-declared layout, so it must run before any named element is used.
            InitializeComponent();
        }
    }
}
