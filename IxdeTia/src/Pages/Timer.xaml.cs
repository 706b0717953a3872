/*
 * Xamarin.Forms page bound to the locator's Timer view model. While the page is visible it listens
 * for navigation-back events, and either a back navigation reporting "Timer" or a back-button
 * press resets the timer and removes the view model from the SimpleIoc container.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using IxdeTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Timer : UI.MoonContentPage
	{
        public Timer()
		{
            BindingContext = App.Locator.Timer;			
			InitializeComponent();
		}

        protected override void OnAppearing()
        {
            // Paired with the removal in OnDisappearing, so the handler is attached only while the
            // page is visible and is never added twice.
            App.Locator.Timer.NavigationService.AfterNavigateBack += NavigationService_AfterNavigateBack;
            base.OnAppearing();
        }

        private void NavigationService_AfterNavigateBack(object sender, string e)
        {
            // Back navigations reporting any other string leave the timer running.
            if (e == "Timer")
            {
                CleanUp();
            }
        }

        protected override void OnDisappearing()
        {
            App.Locator.Timer.NavigationService.AfterNavigateBack -= NavigationService_AfterNavigateBack;
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            CleanUp();
            return base.OnBackButtonPressed();
        }

        private void CleanUp()
        {
            // Skipped when App.IsLoaded reports no TimerViewModel.
            if (App.IsLoaded<TimerViewModel>())
            {
                App.Locator.Timer.ResetTimer();
                SimpleIoc.Default.Unregister<TimerViewModel>(App.Locator.Timer);
            }
        }
    }
}
