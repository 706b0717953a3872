/*
 * Country entry pairing an API id with its description text.
 */
using IxdeTia.JsonConvertors;
using Newtonsoft.Json;

namespace IxdeTia.Shared.Views
{
	public class CountryView 
	{
		public int ApiId { get; set; }
		public string Description { get; set; }
	}
}
