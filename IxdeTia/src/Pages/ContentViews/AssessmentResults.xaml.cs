/*
 * Code-behind for a MoonView-derived content view whose XAML is compiled at build time.
 */
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssessmentResults : MoonView
    {
        public AssessmentResults()
        {
            // Creates the elements declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
