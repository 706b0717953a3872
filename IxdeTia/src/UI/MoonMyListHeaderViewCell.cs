using IxdeTia.DataViews;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    /// <summary>
    /// Group header cell holding a list for its template or renderer to show.
    /// </summary>
    public class MoonMyListHeaderViewCell : MoonBaseViewCell
    {
        public static readonly BindableProperty MyListProperty =
            BindableProperty.Create("MyList", typeof(MyListView), typeof(MoonMyListHeaderViewCell), null, BindingMode.OneWay,
                                    null, null);

        public MyListView MyList
        {
            get { return (MyListView)GetValue(MyListProperty); }
            set { SetValue(MyListProperty, value); }
        }
    }
}
