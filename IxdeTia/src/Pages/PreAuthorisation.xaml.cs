/*
 * Page bound to the app locator's PreAuthorisation object that blocks hardware back navigation.
 */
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
            BindingContext = App.Locator.PreAuthorisation;

            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page stays open.
            return true;
        }
    }
}
