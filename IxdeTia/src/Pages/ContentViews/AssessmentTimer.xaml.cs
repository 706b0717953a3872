/*
 * A content view whose display binds to the shared timer object from App.Locator, and which calls
 * that timer's setup method each time the view is built.
 */
using IxdeTia.UI;
using Xamarin.Forms;

namespace IxdeTia.Pages.ContentViews


{
    public partial class AssessmentTimer : MoonView
    {

        public AssessmentTimer()
        {
            // The binding context is assigned before the XAML loads, so its bindings resolve
            // against the shared timer as soon as they are created.
            BindingContext = App.Locator.Timer;
            InitializeComponent();
            // Acts on the same Timer instance the view is bound to.
            App.Locator.Timer.SetAssessementTimer();
        }
    }
}
