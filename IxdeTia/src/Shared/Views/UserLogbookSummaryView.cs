using IxdeTia.JsonConvertors;
using Newtonsoft.Json;

namespace IxdeTia.Shared.Views
{
	/// <summary>
	/// Per-problem summary of a user's logbook.
	/// </summary>
	public class UserLogbookSummaryView
	{
		/// <summary>
		/// Id of Logbook.
		/// </summary>
		public int ProblemId { get; set; }

		/// <summary>
		/// Total number of entries for the user/Logbook.
		/// </summary>
		public int Total { get; set; }

		/// <summary>
		/// Highest grade the user did for the Logbook.
		/// </summary>
		public string HighestGrade { get; set; }
	}
}
