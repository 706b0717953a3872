/*
 * A page that sets its binding context to the view model from App.Locator, then builds its
 * XAML-defined controls.
 */
using Xamarin.Forms;

using IxdeTia.UI;

namespace IxdeTia.Pages
{
    public partial class MoonBoardDirectory : MoonContentPage
    {
        public MoonBoardDirectory()
        {
        }

        protected override void Initialize()
        {
            // Assigned before InitializeComponent, so the controls it creates inherit this binding
            // context.
            BindingContext = App.Locator.MoonBoardDirectory;
            InitializeComponent();
        }

        protected override void OnUnLoading()
        {
            base.OnUnLoading();
        }
    }
}
