using IxdeTia.DataViews;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    /// <summary>
    /// List cell holding a setter for its template or renderer to show.
    /// </summary>
    public class MoonSetterViewCell : MoonBaseViewCell
    {
        public static readonly BindableProperty SetterProperty =
            BindableProperty.Create("Setter", typeof(SetterView), typeof(MoonSetterViewCell), null, BindingMode.OneWay,
                                    null, null);

        public SetterView Setter
        {
            get { return (SetterView)GetValue(SetterProperty); }
            set { SetValue(SetterProperty, value); }
        }
    }
}
