/*
 * A Xamarin.Forms content view whose visual tree comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pending : ContentView
    {

        #region Constructors

        public Pending()
        {
            // Builds the XAML-declared children, so named elements are null until this call
            // returns.
            InitializeComponent();
        }

        #endregion

    }
}
