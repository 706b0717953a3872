/*
 * Takes the page's binding context from the shared app locator and hands that same object to the
 * embedded board renderer's system.
 */
using IxdeTia.UI;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HoldSetupPreview : IxdeTia.UI.MoonContentPage
    {
        public HoldSetupPreview()
        {
            this.BindingContext = IxdeTia.App.Locator.Holdsetup;

            InitializeComponent();

            // Has to run after InitializeComponent, because that call creates the
            // MoonboardRenderer element declared in XAML.
            this.MoonboardRenderer.MoonboardSystem.BindingContext = this.BindingContext;         
        }
    }
}
