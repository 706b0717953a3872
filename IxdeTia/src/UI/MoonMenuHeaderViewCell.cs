using Xamarin.Forms;

namespace IxdeTia.UI
{
    /// <summary>
    /// Group header of the side menu, showing the group's name.
    /// </summary>
    public class MoonMenuHeaderViewCell : MoonBaseViewCell
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(MoonMenuHeaderViewCell), null, BindingMode.OneWay,
                                    null, null);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
