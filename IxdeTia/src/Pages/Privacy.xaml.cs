/*
 * Binds the page to the shared profile view model from App.Locator, then removes that instance
 * from MvvmLight's default container when the page unloads.
 */
using IxdeTia.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Privacy
    {
        public Privacy()
        {
            // The `as` cast leaves the binding context null if MyProfile is not a
            // MyProfileViewModel.
            BindingContext = App.Locator.MyProfile as MyProfileViewModel;

            InitializeComponent();
        }

        protected override void OnUnLoading()
        {
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Unregister<MyProfileViewModel>(App.Locator.MyProfile);
            base.OnUnLoading();
        }
    }
}
