/*
 * Code-behind for a XAML-defined view whose constructor only loads its markup.
 */
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages.ContentViews
{
    public partial class AssessmentProblemList : MoonView
    {
        public AssessmentProblemList()
        {
            // Builds the XAML-declared content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
