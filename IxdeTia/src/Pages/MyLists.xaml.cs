using GalaSoft.MvvmLight.Ioc;
using IxdeTia.UI;
using IxdeTia.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
	/// <summary>
	/// The screen where all the Lists are displayed, edited
	/// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyLists : MoonContentPage
	{
		#region Constructors
		/// <summary>
		/// public constructor
		/// </summary>
		public MyLists()
		{
		}
		#endregion

		#region Initialize
		/// <summary>
		/// The binding context is set before InitializeComponent so the XAML bindings resolve
		/// against the view model on first build.
		/// </summary>
		protected override void Initialize()
		{   
			//bind view model locator
			BindingContext = App.Locator.MyLists;

			//initialise UI
			InitializeComponent();
		}
		#endregion

		#region Events		
		protected override void OnAppearing()
		{
			//call base
			base.OnAppearing();
            
			//make sure any active progress indicators are switched off
			App.Locator.Moonboard.ShowProgress = false;
            // Progress flags are cleared here because earlier pages may have left them on.
            App.Locator.Home.ShowProgress = false;
        }		

		/// <summary>
		/// Local changes are pushed before fetching, so the server copy includes them and the fetch
		/// does not overwrite unsent edits. Nothing syncs offline.
		/// </summary>
		protected async override void OnLoaded()
		{
			//if connected
			if (App.IsConnected)
            { 
				//sync
				await App.Locator.API.PushMyListsAsync().ConfigureAwait(false);

				//ensure we have the latest set
				await App.Locator.API.CallGetUserListsAsync(false).ConfigureAwait(false);
            }
		}

		/// <summary>
		/// The view model is kept registered while Contacts is still on the navigation stack, so
		/// returning from Contacts reuses the same lists state; otherwise it is unregistered so the
		/// next visit starts fresh.
		/// </summary>
		protected override void OnUnLoading()
        {            
			//set flag
			var flag = App.AppNavigationService.PageInStack(typeof(Contacts));

			//if we are not coming from the Contacts
			if (!flag)
            {
				//unregister
				SimpleIoc.Default.Unregister<MyListsViewModel>(App.Locator.MyLists);
            }

			//call base
			base.OnUnLoading();
        }
		#endregion
	}
}
