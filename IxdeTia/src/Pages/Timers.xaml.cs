/*
 * Timers page whose XAML bindings read from the object that App.Locator provides.
 */
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Timers : MoonContentPage
    {
        public Timers ()
		{
            // Set before InitializeComponent so bindings resolve against this object as soon as
            // they are created.
            BindingContext = App.Locator.Timers;

			InitializeComponent ();
		}

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
