using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// A problem from the server. SetupId holds the local HoldSetup Id. Moves and holdset links
    /// point at the local Id; logbook entries, lists and timer sets point at the ApiId.
    /// </summary>
    public class Problem : BaseEntity
    {
        [MaxLength(150)]
        public string Name { get; set; }


        [MaxLength(10)]
        public string Grade { get; set; }


        [MaxLength(150)]
        public string Setby { get; set; }


        public string SetbyId { get; set; }


        public short UserRating { get; set; }


        public int Repeats { get; set; }


        public bool IsBenchmark { get; set; }


        public bool IsMaster { get; set; }


        public int SetupId { get; set; }


        public int MoonBoardConfigurationId { get; set; }


        public string Method { get; set; }


        public bool HasBetaVideo { get; set; }


        public bool Upgraded { get; set; }


        public bool Downgraded { get; set; }
    }
}
