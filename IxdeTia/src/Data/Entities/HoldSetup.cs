/*
 * Hold setup row on BaseEntity. Description and Image are NOT NULL columns, so inserting a row
 * with either one null fails.
 */
using SQLite;

namespace IxdeTia.Data.Entities
{
    public class HoldSetup : BaseEntity
    {
        [MaxLength(150), NotNull]
        public string Description { get; set; }


        [MaxLength(50), NotNull]
        public string Image { get; set; }


        public int HoldLayoutId { get; set; }


        public bool AllowClimbMethods { get; set; }
    }

}
