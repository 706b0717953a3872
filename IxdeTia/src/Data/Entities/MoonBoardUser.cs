using IxdeTia.Shared;
using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// A contact of the climber. UserId is indexed because contacts are looked up by it.
    /// </summary>
    public class MoonBoardUser : BaseEntity
    {
        [Indexed]
        public string UserId { get; set; }


        [MaxLength(150)]
        public string Firstname { get; set; }


        [MaxLength(150)]
        public string Lastname { get; set; }


        [MaxLength(150)]
        public string Nickname { get; set; }


        public ContactStatus Status { get; set; }
    }
}
