using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using IxdeTia.UI;

namespace IxdeTia.Pages.ContentViews
{
	/// <summary>
	/// Results of the max problem: date climbed, tries, attempts and comment, bound to the
	/// assessment's current problem.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AssessmentProblemResults : MoonView
	{
		public AssessmentProblemResults()
		{
			InitializeComponent ();
		}
	}
}
