/*
 * Per-grade summary with a tries value as text and a total.
 */
namespace IxdeTia.Shared.Views
{
	public class LogbookTrySummaryView
	{
		public string Grade { get; set; }

		public string NumberOfTries { get; set; }

		public int Total { get; set; }
	}
}
