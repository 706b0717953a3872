using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxdeTia.UI;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.AppCenter.Analytics;
namespace IxdeTia.Pages.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Biometrics : MoonView
    {
    }
}
