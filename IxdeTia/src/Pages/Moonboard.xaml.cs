/*
 * Code-behind for the board page, sharing the Moonboard view model from App.Locator as the page's
 * binding context and the board renderer's binding context. Initialize loads the XAML, swaps in
 * the board's side menu, ties the renderer to the current problem and mirrors toast visibility
 * into the view model. The back button closes the view model's open panels one at a time before
 * normal navigation.
 */
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Moonboard : MoonContentPage
    {
        public Moonboard()
        {
        }

        public void ReInitializeHoldsetFilters()
        {
            cvProblems.InitializeHoldsetFilters();
        }

        protected override void Initialize()
        {
            BindingContext = App.Locator.Moonboard;

            // The named elements used below, such as MoonboardRenderer and MnToast, are only
            // available after this call.
            InitializeComponent();

            // The master menu change is queued on the main thread rather than made directly here.
            Device.BeginInvokeOnMainThread(() =>
            {
                App.Master.Master = new MasterMenus.MoonBoardMenu();
            });

            MoonboardRenderer.MoonboardSystem.BindingContext = App.Locator.Moonboard;
            // One-way binding pushes each CurrentProblem change from the view model into the
            // renderer's NewProblem property.
            MoonboardRenderer.MoonboardSystem.SetBinding(IxdeTia.Moonboard.MoonboardSystem.NewProblemProperty, new Binding("CurrentProblem", BindingMode.OneWay));

            this.MnToast.VisibilityChanged += (s, e) =>
            {
                // Copies the toast's visibility flag back into the view model.
                App.Locator.Moonboard.ShowToast = e;
            };
        }

        protected override bool OnBackButtonPressed()
        {
            // On non-iOS platforms, the first open panel in the order options, problems, comments,
            // summary is closed, and returning true consumes the press.
            if (Device.RuntimePlatform != Device.iOS)
            {
                if (App.Locator.Moonboard.ShowOptionPanel)
                {
                    App.Locator.Moonboard.ShowOptionPanel = false;
                    return true;
                }
                else if (App.Locator.Moonboard.ShowProblems)
                {
                    App.Locator.Moonboard.ShowProblems = false;
                    return true;
                }
                else if (App.Locator.Moonboard.ShowComments)
                {
                    App.Locator.Moonboard.ShowComments = false;
                    return true;
                }
                else if (App.Locator.Moonboard.ShowSummary)
                {
                    App.Locator.Moonboard.ShowSummary = false;
                    return true;
                }
            }

            // With no panel open, or on iOS, the default back handling runs.
            return base.OnBackButtonPressed();
        }
    }
}
