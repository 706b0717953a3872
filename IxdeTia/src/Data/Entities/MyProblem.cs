using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// A problem of the climber's own. SetupId holds the local HoldSetup Id; moves and holdset
    /// links point at the local Id.
    /// </summary>
    public class MyProblem : BaseEntity
    {
        [MaxLength(150)]
        public string Name { get; set; }


        [MaxLength(10)]
        public string Grade { get; set; }


        [MaxLength(150)]
        public string Setby { get; set; }


        public string SetbyId { get; set; }


        public int SetupId { get; set; }


        public int MoonBoardConfigurationId { get; set; }


        public string Method { get; set; }
    }
}
