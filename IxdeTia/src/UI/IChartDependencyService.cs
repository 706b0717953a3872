/*
 * Platform service that saves a Syncfusion chart as an image file and reports success.
 */
using Syncfusion.SfChart.XForms;

namespace IxdeTia.UI
{
    public interface IChartDependencyService
    {
        bool SaveAsImage(string filename, SfChart chart);
    }
}
