using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// Join rows with no key between a problem of the climber's own and the holdsets it uses;
    /// both ids are local Ids.
    /// </summary>
    public class MyProblemToHoldSet
    {
        [NotNull]
        public int ProblemId { get; set; }


        [NotNull]
        public int HoldsetId { get; set; }
    }
}
