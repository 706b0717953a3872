/*
 * Defines board configuration rows and the rows that link them to hold setups. The configuration
 * Id is a primary key without auto-increment, so the caller must supply it. The grade bounds are
 * short text.
 */
using IxdeTia.Shared;
using SQLite;

namespace IxdeTia.Data.Entities
{
    public class MoonBoardConfiguration
    {
        [PrimaryKey]
        public int Id { get; set; }


        [MaxLength(150)]
        public string Description { get; set; }


        [MaxLength(3)]
        public string LowGrade { get; set; }


        [MaxLength(3)]
        public string HighGrade { get; set; }
    }

    public class MoonBoardConfigurationHoldSetups
    {
        public int MoonBoardConfigurationId { get; set; }


        public int HoldSetupId { get; set; }
    }

}
