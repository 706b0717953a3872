/*
 * Move on a problem: description, start and end flags, move type, and a display colour kept out of
 * JSON.
 */
using System;
using IxdeTia.Shared;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace IxdeTia.DataViews
{
    public class MoveView: BaseView, IComparable<MoveView>, IEquatable<MoveView>
    {
        public string Description { get; set; }
        public bool IsStart { get; set; }
        public bool IsEnd { get; set; }
        public MoveType MoveType { get; set; }
        [JsonIgnore]
        public Color Color { get; set; }

        /// <summary>
        /// Ordering and equality both use Description alone, ordering with culture-sensitive string
        /// comparison.
        /// </summary>
        public int CompareTo(MoveView other)
        {
            if (this.Description == other.Description)
                return 0;
            return this.Description.CompareTo(other.Description);
        }
        public bool Equals(MoveView other)
        {
            if (this.Description.Equals(other.Description))
                return true;
            return false;
        }
    }
}
