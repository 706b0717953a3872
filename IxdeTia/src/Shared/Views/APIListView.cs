using System;
using System.Collections.Generic;
using IxdeTia.Extensions;
using Newtonsoft.Json;

namespace IxdeTia.Shared.Views
{
	/// <summary>
	/// Represents share (grouping of items)
	/// </summary>
	public class APIListView
	{
		/// <summary>
		/// The database Id in the share table. (Not the uniqueidentifier)
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// ConfigurationId Key
		/// </summary>
		public int ConfigurationId { get; set; }

		/// <summary>
		/// HoldsetupId Key
		/// </summary>
		public int HoldsetupId { get; set; }
		// ID.
		public int ApiId { get; set; }
		/// <summary>
		/// Name of group of items
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Description of the group of items, more detailed instruction or information.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// The contents of the APIList, expressed as a list of ApiIds
		/// </summary>
		public List<int> Items { get; set; }
		/// <summary>
		/// When it was entered
		/// </summary>
		public DateTime? DateInserted { get; set; }

		/// <summary>
		/// When the entry was changed
		/// </summary>
		public DateTime? DateUpdated { get; set; }

		/// <summary>
		/// Datetime of soft deletion, set when deleting
		/// </summary>
		public DateTime? DateDeleted { get; set; }

		/// <summary>
		/// Convenience method to serialize APIListView
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Leaving out nulls drops unset dates, so they are sent only when set.
			var setting = new JsonSerializerSettings
			{
				NullValueHandling = NullValueHandling.Ignore
			};
			return JsonConvert.SerializeObject(this, setting);
		}
	}
}
