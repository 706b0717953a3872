/*
 * Page that binds its compiled XAML view to the MoonBoardMasters object exposed by App.Locator.
 */
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MBMasters : MoonContentPage
    {
        public MBMasters()
        {
            // The context is set first, so bindings created during InitializeComponent already
            // find it.
            BindingContext = App.Locator.MoonBoardMasters;
            InitializeComponent();
        }
    }
}
