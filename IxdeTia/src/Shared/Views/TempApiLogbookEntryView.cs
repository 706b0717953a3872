using IxdeTia.JsonConvertors;
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace IxdeTia.Shared.Views
{
    /// <summary>
    /// Logbook entry as exchanged with the API.
    /// </summary>
    public class TempApiLogbookEntryView
    {
        public int LogbookApiId { get; set; }

        /// <summary>
        /// Grade that the user last climbed this Logbook.
        /// </summary>
        public string CurrentGrade { get; set; }	//usergrade

        /// <summary>
        /// Grade that the user thinks this Logbook is.
        /// </summary>
        public string Grade { get; set; }

        /// <summary>
        /// Free text for entry.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Total number of tries.
        /// </summary>
        public string NumberOfTries { get; set; }

        /// <summary>
        /// Holds an integer count, while NumberOfTries holds text.
        /// </summary>
        public int Attempts { get; set; }


        /// <summary>
        /// Rating of the entry.
        /// </summary>
        public short Rating { get; set; }

        /// <summary>
        /// Denotes if the entry has a betavideo.
        /// </summary>
        public bool HasBetaVideo { get; set; }

        /// <summary>
        /// Denotes if the user thinks the Logbook should be upgraded.
        /// </summary>
        public bool Upgraded { get; set; }

        /// <summary>
        /// Denotes if the user thinks the Logbook should be downgraded.
        /// </summary>
        public bool Downgraded { get; set; }

        /// <summary>
        /// Date when the user climbed this Logbook.
        /// </summary>
        public DateTime DateClimbed { get; set; }

        /// <summary>
        /// Date this entry was entered.
        /// </summary>
        public DateTime EntryDate { get; set; }

        /// <summary>
        /// Id of Logbook.
        /// </summary>
        public int ProblemApiId { get; set; }

        /// <summary>
        /// Grade given by the user.
        /// </summary>
        public string UserGrade { get; set; }

        /// <summary>
        /// Independant rating of Logbook.
        /// </summary>
        public short UserRating { get; set; }

        /// <summary>
        /// The total number of entries for the user/Logbook.
        /// </summary>
        public int Repeats { get; set; }
    }
}
