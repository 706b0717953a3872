/*
 * Page code-behind that binds to the locator's AddProblem view model, then loads its compiled XAML
 * layout.
 */
using IxdeTia.UI;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateProblemDetails : MoonContentPage
    {
        public CreateProblemDetails()
        {

        }

        /// <summary>
        /// The constructor is empty, so all page setup happens in this override.
        /// </summary>
        protected override void Initialize()
        {
            // Assigned before InitializeComponent, so XAML bindings already have this context when
            // they are created.
            this.BindingContext = App.Locator.AddProblem;

            
            InitializeComponent();
        }
    }
}
