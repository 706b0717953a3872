/*
 * Abstract base for data views: a local Id and an ApiId, both read through JsonIntConverter when
 * deserialized, plus nullable insert, update and delete times, with change notification inherited
 * from BaseNotify.
 */
using System;
using IxdeTia;
using IxdeTia.Helpers;
using Newtonsoft.Json;
using IxdeTia.Shared;
using IxdeTia.JsonConvertors;

namespace IxdeTia.DataViews
{
    public abstract class BaseView : BaseNotify
    {
        [JsonConverter(typeof(JsonIntConverter))]
        public virtual int Id { get; set; }

        [JsonConverter(typeof(JsonIntConverter))]
        public int ApiId { get; set; }

        public DateTime? DateInserted { get; set; }

        public DateTime? DateUpdated { get; set; }

        public DateTime? DateDeleted { get; set; }

        protected BaseView() { }
    }
}
