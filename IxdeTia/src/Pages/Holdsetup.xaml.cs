/*
 * Binds the hold setup view to the locator's shared view model, and on unloading unregisters that
 * view model from the IoC container unless a HoldSetupPreview page remains in the navigation
 * stack.
 */
namespace IxdeTia.Pages
{
    using GalaSoft.MvvmLight.Ioc;
    using IxdeTia.UI;
    using ViewModels;
    using Xamarin.Forms;

    public partial class Holdsetup : MoonContentPage
    {
        public Holdsetup()
        {
        }

        protected override void Initialize()
        {
            this.BindingContext = App.Locator.Holdsetup;

            this.InitializeComponent();
        }

        protected override void OnUnLoading()
        {
            if (!App.AppNavigationService.PageInStack(typeof(HoldSetupPreview)))
            {
                SimpleIoc.Default.Unregister<HoldsetupViewModel>(App.Locator.Holdsetup);
            }

            base.OnUnLoading();
        }

        protected override bool OnBackButtonPressed()
        {
            if (!App.Settings.HasPerformedSetup)
            {
                // Returning true consumes the back press, so the user cannot leave this page
                // before setup has been performed.
                return true;
            }

            return base.OnBackButtonPressed();
        }
    }
}
