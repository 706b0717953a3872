using IxdeTia.JsonConvertors;
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace IxdeTia.Shared.Views
{
	/// <summary>
	/// Base view class.
	/// </summary>
	public abstract class BaseView
	{
		/// <summary>
		/// Database Id of appropriete table.
		/// </summary>
		public virtual int Id { get; set; }

		/// <summary>
		/// ApiId goes through JsonIntConverter for reading and writing.
		/// </summary>
		[JsonConverter(typeof(JsonIntConverter))]
		public virtual int ApiId { get; set; }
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
  }
}
