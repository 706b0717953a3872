/*
 * Sets up the user profile page. The constructor binds the page to the shared profile view model
 * and gives the chart tooltips and logbook list their code-built templates. Each appearance
 * reloads the profile through that view model, and unloading unregisters it from the container.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GalaSoft.MvvmLight.Ioc;

using IxdeTia.UI;
using IxdeTia.ViewModels;

namespace IxdeTia.Pages
{
	public partial class UserProfile : MoonContentPage
	{
		public UserProfile()
		{
			BindingContext = App.Locator.UserProfile;
			InitializeComponent();

			// The chart tooltips and the logbook rows are built in code (UserProfile.3, UserProfile.4);
			// the tooltips follow the order of the chart's series.
			chtSummary.Series[0].TooltipTemplate = CreateProblemCountTemplate();
			chtSummary.Series[1].TooltipTemplate = CreateFlashedTemplate();
			chtSummary.Series[2].TooltipTemplate = CreateSecondTryTemplate();
			chtSummary.Series[3].TooltipTemplate = CreateThirdTryTemplate();
			chtSummary.Series[4].TooltipTemplate = CreateMoreThanThreeTriesTemplate();
			LstVwLogbook.GroupHeaderTemplate = CreateLogbookHeaderTemplate();
			LstVwLogbook.ItemTemplate = CreateLogbookEntryTemplate();
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// With ConfigureAwait(false), code placed after this await could resume off the UI
			// thread; at present nothing follows it.
			await App.Locator.UserProfile.GetUserProfileAsync().ConfigureAwait(false);
		}

		protected override void OnUnLoading()
		{
			SimpleIoc.Default.Unregister<UserProfileViewModel>(App.Locator.UserProfile);
			base.OnUnLoading();
		}
	}
}
