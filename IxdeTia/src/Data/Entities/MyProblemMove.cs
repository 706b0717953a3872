using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// One hold of a problem of the climber's own; Problem_Id holds the local MyProblem Id.
    /// </summary>
    public class MyProblemMove : BaseEntity
    {
        [MaxLength(3)]
        public string Description { get; set; }


        public bool IsStart { get; set; }


        public bool IsEnd { get; set; }


        [Indexed]
        public int Problem_Id { get; set; }
    }
}
