/*
 * One chart point: a total for a tries label and grade.
 */
namespace IxdeTia.DataViews
{
    public class LogbookDataChartView
    {
        public string NumberOfTries { get; set; }
        public int Total { get; set; }
        public string Grade { get; set; }
    }
}
