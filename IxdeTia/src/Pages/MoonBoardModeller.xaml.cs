/*
 * Binds the page to the modeller view model taken from the app locator when it initializes, and
 * removes that same instance from the default SimpleIoc container when the page unloads.
 */
using GalaSoft.MvvmLight.Ioc;
using IxdeTia.UI;
using IxdeTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
	public partial class MoonBoardModeller : MoonContentPage
	{
		// ------------------------------------------------------------------------------------------------

		public MoonBoardModeller()
		{
		}

		// ------------------------------------------------------------------------------------------------

		protected override void Initialize()
		{
			// The context is set before the XAML loads, so bindings created during component setup
			// already have their source.
			BindingContext = App.Locator.MoonboardModeller;
			InitializeComponent();
		}

		// ------------------------------------------------------------------------------------------------

		protected override void OnUnLoading()
		{
			// Unregisters the instance held by the locator before the base unloading logic runs.
			SimpleIoc.Default.Unregister<MoonBoardModellerViewModel>(App.Locator.MoonboardModeller);
			base.OnUnLoading();
		}
	}
}
