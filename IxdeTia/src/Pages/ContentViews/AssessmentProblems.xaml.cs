/*
 * Content view whose constructor only builds its layout from the paired XAML markup.
 */
using IxdeTia.UI;

namespace IxdeTia.Pages.ContentViews
{
    public partial class AssessmentProblems : MoonView
    {
        public AssessmentProblems()
        {
            InitializeComponent();
        }
    }
}
