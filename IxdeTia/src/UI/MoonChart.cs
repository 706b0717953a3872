/*
 * A chart control with no behaviour beyond the Syncfusion SfChart it extends.
 */
using Syncfusion.SfChart.XForms;

namespace IxdeTia.UI
{
    public class MoonChart : SfChart
    {
        public MoonChart()
        {
        }
    }
}
