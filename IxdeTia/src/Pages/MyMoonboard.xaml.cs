/*
 * Page that binds to the locator's MyMoonboard view model, then removes that instance from the
 * default container when unloading.
 */
using GalaSoft.MvvmLight.Ioc;
using IxdeTia.UI;
using IxdeTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyMoonboard : MoonContentPage
    {
        public MyMoonboard()
        {
        }

        protected override void Initialize()
        {
            // Assigned before InitializeComponent, so the XAML's bindings start against this view
            // model.
            BindingContext = App.Locator.MyMoonboard;
            
            InitializeComponent();
        }

        protected override void OnUnLoading()
        {
            // Runs before the base unloading logic.
            SimpleIoc.Default.Unregister<MyMoonboardViewModel>(App.Locator.MyMoonboard);
            base.OnUnLoading();
          
        }
    }
}
