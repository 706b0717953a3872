using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxdeTia.UI;
using IxdeTia.Controls;
using IxdeTia.Models.Assessment;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IxdeTia.Services;
using IxdeTia.Utility.Services;
using Microsoft.AppCenter.Analytics;
namespace IxdeTia.Pages.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Biometrics : MoonView
    {
        public Biometrics()
        {
            // The context is set before InitializeComponent, so the XAML bindings resolve against
            // the shared locator view model as soon as they are created.
            BindingContext = App.Locator.Biometrics;
            InitializeComponent();
        }
    }
}
