using IxdeTia.DataViews;
using IxdeTia.Helpers;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    /// <summary>
    /// Group header holding one group of hold positions (a hold set) for its template or renderer
    /// to show.
    /// </summary>
    public class MoonLocationViewHeaderCell : MoonBaseViewCell
    {
        public static readonly BindableProperty LocationCollectionProperty =
            BindableProperty.Create("LocationCollection", typeof(ExpandableCollection<LocationView>), typeof(MoonLocationViewHeaderCell), null, BindingMode.OneWay,
                                    null, null);

        public ExpandableCollection<LocationView> LocationCollection
        {
            get { return (ExpandableCollection<LocationView>)GetValue(LocationCollectionProperty); }
            set { SetValue(LocationCollectionProperty, value); }
        }
    }
}
