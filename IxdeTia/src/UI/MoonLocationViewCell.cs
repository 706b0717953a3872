using IxdeTia.DataViews;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    /// <summary>
    /// Row of one hold position for its template or renderer to show.
    /// </summary>
    public class MoonLocationViewCell : MoonBaseViewCell
    {
        public static readonly BindableProperty LocationProperty =
            BindableProperty.Create("Location", typeof(LocationView), typeof(MoonLocationViewCell), null, BindingMode.OneWay,
                                    null, null);

        public LocationView Location
        {
            get { return (LocationView)GetValue(LocationProperty); }
            set { SetValue(LocationProperty, value); }
        }
    }
}
