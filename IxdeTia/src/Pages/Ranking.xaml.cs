/*
 * Binds the page to the locator's ranking view model, turns off the home view model's progress
 * flag when shown, and unregisters the ranking view model from the container when unloading.
 */
using GalaSoft.MvvmLight.Ioc;
using IxdeTia.UI;
using IxdeTia.ViewModels;
using Xamarin.Forms;

namespace IxdeTia.Pages
{
    public partial class Ranking : MoonContentPage
    {
        public Ranking()
        {
            BindingContext = App.Locator.Ranking;
        }
        protected override void Initialize()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.Locator.Home.ShowProgress = false;
        }
        protected override void OnUnLoading()
        {
            // The ranking instance is removed from the SimpleIoc container before the base
            // unloading logic runs.
            SimpleIoc.Default.Unregister<RankingViewModel>(App.Locator.Ranking);
            base.OnUnLoading();
        }
    }
}
