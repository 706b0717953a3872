/*
 * Binds a page to the locator's assessment view model and routes the back button through it on
 * non-iOS platforms: any step above 0 except 11 goes back a step, step 11 first closes an open
 * option panel, and otherwise default navigation runs.
 */
using GalaSoft.MvvmLight.Ioc;
using System;
using IxdeTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Assessment : IxdeTia.UI.MoonContentPage
    {
        public Assessment()
        {
            BindingContext = App.Locator.Assessment;
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                return base.OnBackButtonPressed();
            }
            else
            {
                if (App.Locator.Assessment.CurrentStep < 1)
                {
                    return base.OnBackButtonPressed();
                }

                if (App.Locator.Assessment.CurrentStep != 11 && App.Locator.Assessment.CurrentStep > 0)
                {
                    // Example: at step 5, Direction becomes Back and ValidateAndChangeStepAsync is
                    // queued on the main thread. True is returned at once, before the step change
                    // finishes, so the page is not popped.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        App.Locator.Assessment.Direction = ViewModels.AssessementViewModel.AssessmentDirection.Back;
                        await App.Locator.Assessment.ValidateAndChangeStepAsync();
                    });

                    return true;
                }

                if (App.Locator.Assessment.CurrentStep == 11)
                {
                    // If the panel is closed at step 11, the press falls through to default back
                    // navigation.
                    if (App.Locator.Assessment.ShowOptionPanel == true)
                    {
                        App.Locator.Assessment.ShowOptionPanel = false;
                        return true;
                    }
                }

                return base.OnBackButtonPressed();
            }
        }

        protected override void OnDisappearing()
        {
            // Removes the instance returned by App.Locator.Assessment from the SimpleIoc default
            // container each time the page disappears.
            SimpleIoc.Default.Unregister<AssessementViewModel>(App.Locator.Assessment);
            base.OnDisappearing();
        }
    }
}
