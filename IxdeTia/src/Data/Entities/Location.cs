/*
 * Location row on BaseEntity that ties a hold to a layout, with a short description, an indexed
 * direction and an integer rotation.
 */
using IxdeTia.Shared;
using SQLite;

namespace IxdeTia.Data.Entities
{
    public class Location : BaseEntity
    {
        [MaxLength(3)]
        public string Description { get; set; }


        [Indexed]
        public Direction Direction { get; set; }


        public int Rotation { get; set; }


        public int HoldId { get; set; }


        public int HoldLayoutId { get; set; }
    }
}
