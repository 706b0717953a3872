/*
 * Code-behind for a view compiled from XAML, which builds its markup content when constructed.
 */
using IxdeTia.UI;
using Xamarin.Forms.Xaml;

namespace IxdeTia.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPolicy : MoonView
    {
        public PrivacyPolicy()
        {
            // Without this call, the content declared in XAML is never created.
            InitializeComponent();
        }
    }
}
