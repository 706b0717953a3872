using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxdeTia.UI;

namespace IxdeTia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PreAuthorisation : MoonContentPage
    {
		public PreAuthorisation()
        {
        }

        protected override void Initialize()
        {
            // Set before InitializeComponent so the XAML bindings resolve against this view model.
            BindingContext = App.Locator.PreAuthorisation;

			InitializeComponent();
        }

		protected override bool OnBackButtonPressed()
		{
			// Returning true consumes the back press.
			return true;
		}
	}
}
