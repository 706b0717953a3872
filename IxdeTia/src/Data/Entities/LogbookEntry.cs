/*
 * Logbook row on BaseEntity for one recorded climb, with most of its lookup columns indexed.
 */
using System;
using SQLite;

namespace IxdeTia.Data.Entities
{
    public class LogbookEntry : BaseEntity
    {

        /// <summary>
        /// Holds the problem's ApiId, since LogbookRepository joins this column on problem.apiid.
        /// </summary>
        [Indexed]
        public int ProblemId { get; set; }


        /// <summary>
        /// Indexed through an index named lbGrade_Idx; no other column here belongs to that index.
        /// </summary>
        [MaxLength(10), Indexed(Name = "lbGrade_Idx", Order = 1)]
        public string Grade { get; set; }


        [MaxLength(25), Indexed]
        public string NumberOfTries { get; set; }


        [Indexed]
        public short Rating { get; set; }


        [Indexed]
        public DateTime DateClimbed { get; set; }


        [MaxLength(500)]
        public string Comment { get; set; }


        public bool FirstAscender { get; set; }


        public int Attempts { get; set; }


        public int MoonBoardDirectoryId { get; set; }
    }
}
