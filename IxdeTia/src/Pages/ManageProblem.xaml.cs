/*
 * Page for managing a problem that binds to the ManageProblem view model from the shared locator
 * and removes that instance from the SimpleIoc container when the page unloads.
 */
using GalaSoft.MvvmLight.Ioc;
using IxdeTia.UI;
using IxdeTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageProblem : MoonContentPage
    {
        public ManageProblem()
        {
            // The BindingContext is set before InitializeComponent so that XAML bindings resolve
            // against the view model as they are created.
            BindingContext = App.Locator.ManageProblem;
            InitializeComponent();
        }

        protected override void OnUnLoading()
        {
            //need to unregister when leaving

            SimpleIoc.Default.Unregister<ManageProblemViewModel>(App.Locator.ManageProblem);
            base.OnUnLoading();
        }
    }
}
