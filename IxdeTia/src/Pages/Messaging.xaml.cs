using IxdeTia.UI;

using Xamarin.Forms;

namespace IxdeTia.Pages
{

    /// <summary>
    /// Represents the messaging page that shows all the messages in a list.
    /// </summary>
    public partial class Messaging : MoonView
    {

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Messaging"/> class.
        /// </summary>
        public Messaging()
        {
            // BindingContext is set before InitializeComponent so the XAML bindings resolve
            // against the shared view model when first created.
            BindingContext = App.Locator.Messaging;
            InitializeComponent();
        }
        #endregion

    }
}
