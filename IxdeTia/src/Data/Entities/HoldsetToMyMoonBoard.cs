/*
 * Link table that pairs a user's board with holdsets. It declares no primary key.
 */
using SQLite;

namespace IxdeTia.Data.Entities
{
    public class HoldsetToMyMoonBoard
    {
        [NotNull]
        public int MyMoonBoardId { get; set; }


        [NotNull]
        public int HoldSetId { get; set; }
    }
}
