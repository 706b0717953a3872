/*
 * Search request with one query string, serialized to JSON by ToString, which leaves Query out
 * when it is null.
 */
using IxdeTia.JsonConvertors;
using Newtonsoft.Json;

namespace IxdeTia.Shared.Views
{

	public class SearchView
	{
		public string Query { get; set; }

		/// <summary>
		/// Convenience method to serialize SearchView.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			var setting = new JsonSerializerSettings
			{
				NullValueHandling = NullValueHandling.Ignore
			};
			return JsonConvert.SerializeObject(this, setting);
		}
	}
}
