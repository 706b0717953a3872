using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// The climber's board, kept as a single row. HoldsetupId holds the local HoldSetup Id.
    /// </summary>
    public class MyMoonboard : BaseEntity
    {
        [MaxLength(150)]
        public string Name { get; set; }


        public int HoldsetupId { get; set; }


        public int MoonBoardConfigurationId { get; set; }


        public bool LedIsHollow { get; set; }


        public bool UseVGrade { get; set; }


        public bool UseFootHolds { get; set; }


        public int MoonBoardDirectoryId { get; set; }
    }
}
