using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// Links a timer set to a problem. It has its own key because TimerSetRepository deletes
    /// rows one by one; ProblemId holds the problem's ApiId, not its local Id.
    /// </summary>
    public class ProblemToTimerSet
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }


        [NotNull]
        public int SetId { get; set; }


        [NotNull]
        public int ProblemId { get; set; }
    }
}
