using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// Sound and board settings of the timers, kept as a single row.
    /// </summary>
    public class MoonTimerSettings : BaseEntity
    {
        public bool EnableBeeps { get; set; }


        public bool EnableVoice { get; set; }


        public bool NoSounds { get; set; }


        public int PromptSeconds { get; set; }


        public bool UseLedMoonBoard { get; set; }
    }
}
