/*
 * Pairs an embed code with the ApiId of a problem and serializes itself to JSON.
 */
using IxdeTia.Extensions;
using IxdeTia.JsonConvertors;
using Newtonsoft.Json;

namespace IxdeTia.Shared.Views
{
	public class BetaVideoView
	{
		public string EmbedCode { get; set; }

		public int ProblemApiId { get; set; }

		#region Convenience Methods

		/// <summary>
		/// Convenience method to serialize BetaVideoView.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Ignoring nulls drops an unset EmbedCode, while the int ProblemApiId is always
			// written, even as 0.
			var setting = new JsonSerializerSettings
			{
				NullValueHandling = NullValueHandling.Ignore
			};
			return JsonConvert.SerializeObject(this, setting);
		}

		#endregion
	}
}
