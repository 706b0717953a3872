/*
 * Code-behind for a view whose layout comes from compiled XAML.
 */
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssessmentIntroduction : UI.MoonView
	{
		public AssessmentIntroduction()
        {
            // Builds the XAML-declared elements; they are null until this runs.
            InitializeComponent();
        }
	}
}
