using IxdeTia.UI;

using Xamarin.Forms;

namespace IxdeTia.Pages

{
    /// <summary>

    /// Page to display the list of Timer lists

    /// </summary>

    public partial class TimerSets : MoonContentPage

    {

        #region Constructor

        /// <summary>

        /// Default ctor

        /// </summary>

        public TimerSets()

        {

            // Set before InitializeComponent so the XAML bindings find the view model as soon as
            // each element is built.
            BindingContext = App.Locator.Timers;

            InitializeComponent();

        }

        #endregion

    }

}
