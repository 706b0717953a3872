/*
 * Binds the page to the locator's profile view model, reloads the profile each time the page
 * appears, and unregisters that view model from the default IoC container on unload.
 */
using GalaSoft.MvvmLight.Ioc;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    public partial class MyProfile : UI.MoonContentPage
    {
        public MyProfile()
        {
            BindingContext = App.Locator.MyProfile;
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            // The base OnAppearing runs only after the profile fetch completes.
            await App.Locator.MyProfile.GetMyProfileAsync();
            base.OnAppearing();
        }

        protected override void OnUnLoading()
        {
            SimpleIoc.Default.Unregister<ViewModels.MyProfileViewModel>(App.Locator.MyProfile);
            base.OnUnLoading();
        }
    }
}
