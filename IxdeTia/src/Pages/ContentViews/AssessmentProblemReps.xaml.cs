/*
 * Partial view class whose constructor only loads its paired XAML markup.
 */
using Xamarin.Forms;
using IxdeTia.UI;

namespace IxdeTia.Pages.ContentViews
{
    public partial class AssessmentProblemReps : MoonView
    {
        public AssessmentProblemReps()
        {
            // Must run first so that the XAML-defined child elements exist.
            InitializeComponent();
        }
    }
}
