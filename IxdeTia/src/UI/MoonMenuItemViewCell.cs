using Xamarin.Forms;

namespace IxdeTia.UI
{
    /// <summary>
    /// Side menu entry cell holding the menu item (text, icon and command) it shows.
    /// </summary>
    public class MoonMenuItemViewCell : MoonBaseViewCell
    {
        public static readonly BindableProperty MenuItemProperty =
            BindableProperty.Create("MenuItem", typeof(Masters.MenuItem), typeof(MoonMenuItemViewCell), null, BindingMode.OneWay,
                                    null, null);

        public Masters.MenuItem MenuItem
        {
            get { return (Masters.MenuItem)GetValue(MenuItemProperty); }
            set { SetValue(MenuItemProperty, value); }
        }
    }
}
