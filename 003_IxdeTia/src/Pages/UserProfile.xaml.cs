using System;
using System.CodeDom.Compiler;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GalaSoft.MvvmLight.Ioc;

using IxdeTia.UI;
using IxdeTia.ViewModels;

namespace IxdeTia.Pages
{
	[XamlFilePath("Pages\\UserProfile.xaml")]
	public partial class UserProfile : MoonContentPage
	{
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private MasterLayout msrLayout;
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private MoonChart chtSummary;
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private MoonExpandableListView LstVwLogbook;

		public UserProfile()
		{
			BindingContext = App.Locator.UserProfile;
			InitializeComponent();
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			await App.Locator.UserProfile.GetUserProfileAsync().ConfigureAwait(false);
		}

		protected override void OnUnLoading()
		{
			SimpleIoc.Default.Unregister<UserProfileViewModel>(App.Locator.UserProfile);
			base.OnUnLoading();
		}
	}
}
