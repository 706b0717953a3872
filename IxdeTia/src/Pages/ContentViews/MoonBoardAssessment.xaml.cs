/*
 * Shows the assessment screen, binding itself to the shared assessment view model and handing that
 * same model to the moonboard renderer's system element.
 */
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoonBoardAssessmentView : MoonView
    {
        public MoonBoardAssessmentView()
        {
            BindingContext = App.Locator.Assessment;
            InitializeComponent();

            MoonboardRenderer.MoonboardSystem.BindingContext = BindingContext;
        }

    }
}
