using System;
using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// An interval timer made on the device. HoldsetupId holds the setup's ApiId; ListId is the
    /// local Id of an optional list, 0 when there is none.
    /// </summary>
    public class MoonTimer : BaseEntity
    {
        [MaxLength(150)]
        public string Name { get; set; }


        public string Description { get; set; }


        public TimeSpan ClimbTime { get; set; }


        public TimeSpan ProblemRestTime { get; set; }


        public TimeSpan SetRestTime { get; set; }


        public TimeSpan PrepareTime { get; set; }


        public int Repeats { get; set; }


        /// <summary>
        /// Stamped by MoonTimerRepository.Insert.
        /// </summary>
        public DateTime DateCreated { get; set; }


        public int HoldsetupId { get; set; }


        public int ConfigurationId { get; set; }


        public int ListId { get; set; }
    }
}
