/*
 * Binds the page to the shared timer view model and, when the page is left, applies the chosen
 * timer mode: the assessment timer when flagged, otherwise a prepare-time reset and activation.
 */
namespace IxdeTia.Pages
{
    using IxdeTia.UI;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimerSettings : MoonContentPage
    {
        public TimerSettings()
        {
        }

        protected override void Initialize()
        {
            this.BindingContext = App.Locator.Timer;
            this.InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Nothing is applied unless the timer view model reports as loaded.
            if (App.IsLoaded<ViewModels.TimerViewModel>())
            {
                if (App.Locator.Timer.IsAssessmentTimer)
                {
                    App.Locator.Timer.SetAssessementTimer();
                }
                else
                {
                    App.Locator.Timer.ResetPrepareTimeAndActivate();
                }
            }
        }
    }
}
