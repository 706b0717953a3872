using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// A saved filter of the problem list, one row per FilterStateName. Filter and SortedBy hold
    /// enum names; ExcludedHoldsets holds holdset ids separated by commas.
    /// </summary>
    public class ProblemFilter : BaseEntity
    {
        public string FilterStateName { get; set; }


        public string Filter { get; set; }


        public string SortedBy { get; set; }


        [MaxLength(10)]
        public string MinGrade { get; set; }


        [MaxLength(10)]
        public string MaxGrade { get; set; }


        public string SetbyId { get; set; }


        public bool ExcludeMyRepeats { get; set; }


        public string Hold { get; set; }


        public string ClimbMethod { get; set; }


        public string LogbookFilter { get; set; }


        public string SelectedList { get; set; }


        public string ExcludedHoldsets { get; set; }
    }
}
