using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// Join rows with no key; ProblemId holds the problem's ApiId, MyListId the local list Id.
    /// </summary>
    public class MyListToProblem
    {
        [NotNull]
        public int MyListId { get; set; }


        [NotNull]
        public int ProblemId { get; set; }
    }
}
