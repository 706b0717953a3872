/*
 * Shows a XAML-compiled page bound to the app locator's shared timers object.
 */
using IxdeTia.Pages;
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateTimer : MoonContentPage
    {
        public CreateTimer()
        {
            // Assigned before InitializeComponent, so bindings in the loaded XAML resolve against
            // the timers object as they are created.
            BindingContext = App.Locator.Timers;
            InitializeComponent();
        }
    }
}
