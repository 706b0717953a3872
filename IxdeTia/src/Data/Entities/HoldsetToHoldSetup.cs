/*
 * Link table that pairs hold setups with holdsets. It declares no primary key.
 */
using SQLite;

namespace IxdeTia.Data.Entities
{
    public class HoldsetToHoldSetup
    {
        [NotNull]
        public int HoldSetupId { get; set; }


        [NotNull]
        public int HoldSetId { get; set; }
    }

}
