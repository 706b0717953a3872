using Xamarin.Forms;

namespace IxdeTia.UI
{
    /// <summary>
    /// Moon HUD panel.
    /// </summary>
    public class MoonHUDPanel : StackLayout
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:IxdeTia.UI.MoonHUDPanel"/> class.
        /// </summary>
        public MoonHUDPanel()
        {
        }


    }
}
