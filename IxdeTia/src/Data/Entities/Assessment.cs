/*
 * Maps a climber's assessment to a SQLite table through sqlite-net attributes, inheriting its
 * local key, indexed ApiId and timestamps from BaseEntity. Body measures, grades and training
 * notes are short text, while age, years climbing and the counters are numbers. The setup and
 * configuration are referenced by plain integer ids.
 */
using System;
using SQLite;
namespace IxdeTia.Data.Entities
{

    public class Assessment : BaseEntity
    {


        /// <summary>
        /// Plain integer columns with no declared foreign key.
        /// </summary>
        public int HoldsetupId { get; set; }
        public int MoonBoardConfigurationId { get; set; }


        [MaxLength(25)]
        public string Height { get; set; }


        [MaxLength(25)]
        public string Gender { get; set; }


        [MaxLength(25)]
        public string Weight { get; set; }


        [MaxLength(25)]
        public string ApeIndex { get; set; }


        public short Age { get; set; }


        public short YearsClimbing { get; set; }


        [MaxLength(10)]
        public string HardestRedpoint { get; set; }


        [MaxLength(10)]
        public string HardestBoulder { get; set; }


        [MaxLength(10)]
        public string HardestBoulderFlash2Months { get; set; }


        [MaxLength(25)]
        public string TrainingDays { get; set; }


        [MaxLength(25)]
        public string ClimbingFocus { get; set; }


        public int HardestMoonBoardProblem { get; set; }


        /// <summary>
        /// Nullable, so a row may carry no date for its hardest problem.
        /// </summary>
        public DateTime? HardestMoonBoardProblemDate { get; set; }


        public int Stage { get; set; }


        public int ExpectedRepetitions { get; set; }


        public int GradeOffset { get; set; }


        public int NumberOfProblems { get; set; }


        public string Message { get; set; }

        [MaxLength(25)]
        public string AddedWeight { get; set; }

        [MaxLength(25)]
        public string StrengthToWeightRatio { get; set; }
    }

}
