using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// One hold of a problem. Problem_Id holds the local Problem Id and is indexed because moves
    /// are looked up by it.
    /// </summary>
    public class Move : BaseEntity
    {
        [MaxLength(3)]
        public string Description { get; set; }


        public bool IsStart { get; set; }


        public bool IsEnd { get; set; }


        [Indexed]
        public int Problem_Id { get; set; }
    }
}
