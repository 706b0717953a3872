using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// A named set of problems within a timer; TimerId is the local MoonTimer Id.
    /// </summary>
    public class TimerSet : BaseEntity
    {
        [MaxLength(150)]
        public string Name { get; set; }


        [Indexed]
        public int TimerId { get; set; }
    }
}
