/*
 * Code-behind for a view whose layout lives in compiled XAML; construction only loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using IxdeTia.Behaviors;
using IxdeTia.UI;
using IxdeTia.Pages;

namespace IxdeTia.Pages.ContentViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AssessmentRepsResults : MoonView
	{
		public AssessmentRepsResults()
		{
			// Builds the elements declared in the paired XAML; named elements are null until this
			// runs.
			InitializeComponent ();
		}
	}
}
