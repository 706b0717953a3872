using IxdeTia.DataViews;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    /// <summary>
    /// Row of a problem inside a list; the list is the group header (MoonMyListHeaderViewCell).
    /// </summary>
    public class MoonMyListViewCell : MoonBaseViewCell
    {
        public static readonly BindableProperty ProblemProperty =
            BindableProperty.Create("Problem", typeof(ProblemView), typeof(MoonMyListViewCell), null, BindingMode.OneWay,
                                    null, null);

        public ProblemView Problem
        {
            get { return (ProblemView)GetValue(ProblemProperty); }
            set { SetValue(ProblemProperty, value); }
        }
    }
}
