/*
 * Serves as a base page: it hides the navigation bar and back button, then runs the overridable
 * Initialize hook from its constructor. Each time it appears, it copies its bar colours onto a
 * parent NavigationPage and calls OnLoaded before the base handler. OnDisappearing calls
 * OnUnLoading in the same way. When the binding context is a BaseViewModel, appearing also turns
 * off ShowProgress on the previous page's view model, unless the API reports a first run.
 */
using IxdeTia.ViewModels;
using IxdeTia.Extensions;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class  MoonContentPage : ContentPage
    {
        public string Key { get; set; }

        public bool HasInitialized { get; private set; }

        public Color BarTextColor { get; set; }

        public Color BarBackgroundColor { get; set; }

        protected virtual void OnLoaded() {}

        protected virtual void OnUnLoading() {}

        public MoonContentPage()
        {
            // The cast requires the "Moon.GreyColor" application resource to hold a Color.
            BarBackgroundColor = (Color)Application.Current.Resources["Moon.GreyColor"];
            BarTextColor = Color.White;
            BackgroundColor = Color.White;

            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
            // Overrides run from the base constructor, before any derived constructor body, so
            // they cannot rely on values that body sets.
            Initialize();
        }
            
        protected virtual void Initialize(){}

        protected override void OnAppearing()
        {
            // This is null when the page is not hosted directly in a NavigationPage, and then the
            // bar colours are left alone.
            var navPage = Parent as NavigationPage;
            if (navPage.IsNotNull())
            {
                navPage.BarBackgroundColor = BarBackgroundColor;
                navPage.BarTextColor = BarTextColor;
            }

            // The flag is set on the first appearance and is never cleared, so later appearances
            // leave it true.
            if (!HasInitialized)
            {
                HasInitialized = true;
            }

            if (BindingContext is BaseViewModel vm)
            {
                if (vm.PreviousPage?.BindingContext is BaseViewModel previousVM)
                {
                    // During a first run, the previous page keeps showing its progress indicator.
                    if (previousVM.IsNotNull() && !App.Locator.API.FirstRun)
                    {
                        previousVM.ShowProgress = false;
                    }
                }
            }

            // Subclass hooks run before the base OnAppearing call.
            OnLoaded();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            OnUnLoading();
            base.OnDisappearing();
        }
    }
}
