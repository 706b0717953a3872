/*
 * Page whose bindings come from the logbook view model in App.Locator; its XAML is built in
 * Initialize, and on unload it may unregister view models from SimpleIoc.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalaSoft.MvvmLight.Helpers;
using IxdeTia.ViewModels;
using GalaSoft.MvvmLight.Ioc;
using IxdeTia.UI;

namespace IxdeTia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddToLogbook : MoonContentPage
	{
		public AddToLogbook()
		{
			BindingContext = App.Locator.Logbook;			
		}

        protected override void Initialize()
        {
            InitializeComponent();
        }


        protected override void OnUnLoading()
        {
            // Unregisters only while the navigation service still reports this page's key, so the
            // logbook and directory view models are dropped from the container.
            if (App.AppNavigationService.CurrentPageKey == "AddToLogbook")
            {
                SimpleIoc.Default.Unregister<MoonBoardDirectoryViewModel>(App.Locator.MoonBoardDirectory);
                SimpleIoc.Default.Unregister<LogbookViewModel>(App.Locator.Logbook);
            }           

            // The base unloading logic runs after the unregistering.
            base.OnUnLoading();
        }
    }
}
