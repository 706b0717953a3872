/*
 * View with no code of its own; its layout comes from XAML compiled at build time.
 */
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages.ContentViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AssessmentFingerStrength : MoonView
	{
		public AssessmentFingerStrength()
		{
			InitializeComponent();
		}
	}
}
