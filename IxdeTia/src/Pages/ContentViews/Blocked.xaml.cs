/*
 * Content view that only loads its layout from build-time-compiled XAML, adding no behavior.
 */
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Blocked : ContentView
    {
		public Blocked()
		{
			// Builds the XAML-defined children; named elements are null until this runs.
			InitializeComponent();
		}		
	}
}
