using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// Join rows with no key between a problem and the holdsets it uses; both ids are local Ids.
    /// </summary>
    public class ProblemToHoldSet
    {
        [NotNull]
        public int ProblemId { get; set; }


        [NotNull]
        public int HoldsetId { get; set; }
    }
}
