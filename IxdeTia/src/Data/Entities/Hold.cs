/*
 * Hold row on BaseEntity, found by its indexed Number text and tied to a holdset by an integer id.
 */
using IxdeTia.Shared;
using SQLite;

namespace IxdeTia.Data.Entities
{
    public class Hold : BaseEntity
    {

        [Indexed]
        public string Number { get; set; }


        public HoldType HoldType { get; set; }


        public int HoldsetId { get; set; }
    }

}
