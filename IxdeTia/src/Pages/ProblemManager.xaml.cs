/*
 * Hosts the page for the shared ProblemManager view model and, on non-iOS platforms, makes the
 * back button close an open option panel, then an open menu panel, before normal back navigation.
 */
using IxdeTia.UI;
using IxdeTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    public partial class ProblemManager : MoonContentPage
    {
        public ProblemManager()
        {
        }

        protected override void Initialize()
        {
            // The view model is assigned before InitializeComponent, so XAML bindings attach to it
            // as the page is built.
            BindingContext = App.Locator.ProblemManager;
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            if (Device.RuntimePlatform != Device.iOS)
            {
                // Returning true consumes the press and keeps the page. If both panels are open,
                // the first press closes only the option panel.
                if (App.Locator.ProblemManager.ShowOptionPanel)
                {
                    App.Locator.ProblemManager.ShowOptionPanel = false;
                    return true;
                }
                if (App.Locator.ProblemManager.ShowMenuPanel)
                {
                    App.Locator.ProblemManager.ShowMenuPanel = false;
                    return true;
                }
            }
            return base.OnBackButtonPressed();
        }
    }
}
