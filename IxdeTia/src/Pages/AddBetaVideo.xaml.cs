/*
 * Page bound to the locator's BetaVideoViewModel; unloading unregisters that instance from
 * SimpleIoc, and the back button first hides the problems view before navigating back.
 */
using GalaSoft.MvvmLight.Ioc;
using IxdeTia.UI;
using IxdeTia.ViewModels;
using Xamarin.Forms;

namespace IxdeTia.Pages
{
    public partial class AddBetaVideo : MoonContentPage
    {
        public AddBetaVideo()
        {
            BindingContext = App.Locator.BetaVideo;
        }

        protected override void Initialize()
        {
            InitializeComponent();
        }

        protected override void OnUnLoading()
        {
            SimpleIoc.Default.Unregister<BetaVideoViewModel>(App.Locator.BetaVideo);

            base.OnUnLoading();
        }

        protected override bool OnBackButtonPressed()
        {
            if (App.Locator.BetaVideo.ShowProblems)
            {
                App.Locator.BetaVideo.ShowProblems = false;
                // Returning true consumes the back press, so the first press only clears
                // ShowProblems and a later press navigates.
                return true;
            }

            return base.OnBackButtonPressed();
        }
    }
}
