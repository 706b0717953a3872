/*
 * Chart export for the Xamarin.Forms DependencyService: once storage write permission is granted,
 * the Syncfusion chart is saved under a MoonBoard path and true is returned; otherwise, or for a
 * null chart, false.
 */
using IxdeTia.Extensions;
using IxdeTia.Syncfusion;
using IxdeTia.UI;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(ChartDependencyService))]
namespace IxdeTia.Syncfusion
{
    public class ChartDependencyService : IChartDependencyService
    {
        public bool SaveAsImage(string filename, global::Syncfusion.SfChart.XForms.SfChart chart)
        {
            if (((MainActivity)MainActivity.AppMainActivity).HasWritePermissions("Sharing requires access to your device's storage"))
            {
                if (chart.IsNotNull())
                {
                    chart.SaveAsImage(Path.Combine("MoonBoard", filename));
                    return true;
                }
            }

            return false;
        }
    }
}
