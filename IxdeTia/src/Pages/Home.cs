/*
 * Code-behind for the home page. The constructor binds the page to the home view model from the
 * app locator, loads the XAML and starts REST polling. Each time the page appears, it swaps in the
 * home side menu on the main thread. TrainHardClimbHarder shows the two labels one after the
 * other, once per call, after a one-second pause.
 */
using System;
using System.Threading.Tasks;
using IxdeTia.Pages.MasterMenus;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home
    {
        public Home()
        {
            // The context is set before InitializeComponent, so XAML bindings have their source
            // when they are created.
            BindingContext = App.Locator.Home;
            InitializeComponent();
            App.PollRestApi();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Device.BeginInvokeOnMainThread(() =>
            {
                App.Master.Master = new HomeMenu();
            });
        }

#pragma warning disable SA1204 
        public void TrainHardClimbHarder()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(1000);
                // Opacity is switched directly here instead of faded, keeping roughly one-second
                // steps.
                if (AppSettings.IsAndroidAndAnimationsAreDisabled)
                {
                    LblTrain.Opacity = 1;
                    await Task.Delay(1000);
                    LblTrain.Opacity = 0;
                    LblClimb.Opacity = 1;
                    await Task.Delay(1000);
                    LblClimb.Opacity = 0;
                }
                else
                {
                    // Only this first fade uses App.AnimationSpeed; the later fades are fixed at
                    // 1000 ms.
                    await LblTrain.FadeTo(1, App.AnimationSpeed, Easing.SinIn);
                    await Task.Delay(1000);
                    await LblTrain.FadeTo(0, 1000, Easing.SinIn);
                    await LblClimb.FadeTo(1, 1000, Easing.SinIn);
                    await Task.Delay(1000);
                    await LblClimb.FadeTo(0, 1000, Easing.SinIn);
                }
            });
        }
    }
}
