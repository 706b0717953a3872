using System;
using System.Collections.Generic;
using IxdeTia.Extensions;
using IxdeTia.JsonConvertors;
using Newtonsoft.Json;

namespace IxdeTia.Shared.Views
{
	/// <summary>
	/// Represents share (grouping of items)
	/// </summary>
	public class ShareView<T>
	{
		/// <summary>
		/// Int ID of list on API
		/// </summary>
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
        /// Extra info: authors, subject, type of measurement, gallery, year, etc. of the item.
        /// </summary>
        /// 
        public string Meta { get; set; }
        /// <summary>
        /// Id of the person sharing.
        /// </summary>
        public string FromId { get; set; }

        /// <summary>
        /// Id of the receiving person.
        /// </summary>
        public string ToId { get; set; }

		/// <summary>
		/// List of Id of the items shared. Only a reference, not containing the actual data of the item shared.
		/// </summary>
		public List<T> Items { get; set; }



		/// <summary>
		/// Type of ShareView that is shared. Only send the reference, not the actual item. <see cref="ShareType"/>.
		/// </summary>
		public ShareType OfType { get; set; }

		/// <summary>
		/// Id of holdsetup
		/// </summary>
		public int HoldsetupId { get; set; }

		/// <summary>
		/// Id of configuraton
		/// </summary>
		public int ConfigurationId { get; set; }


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
		/// Serialize ShareView
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Null fields, including unset dates and Items, are left out of the JSON.
			var setting = new JsonSerializerSettings
			{
				NullValueHandling = NullValueHandling.Ignore
			};
			return JsonConvert.SerializeObject(this, setting);
		}
	}

}
