/*
 * Stores one problem result within an assessment as its own SQLite row. It declares its own
 * auto-increment Id, ApiId and DateInserted instead of inheriting BaseEntity, so its ApiId has no
 * index. AssessmentId and ProblemId are plain integer links.
 */
using System;
using SQLite;
using IxdeTia.Shared;

namespace IxdeTia.Data.Entities
{
    public class AssessmentProblem
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }


        public int ApiId { get; set; }


        public int AssessmentId { get; set; }


        public int ProblemId { get; set; }


        public DateTime DateClimbed { get; set; }


        [MaxLength(250)]
        public string Comment { get; set; }


        [MaxLength(80)]
        public string NumberOfTries { get; set; }


        [MaxLength(80)]
        public string ProblemType { get; set; }

        public short Attempts { get; set; }

        public short NumberOfReps { get; set; }


        public DateTime DateInserted { get; set; }

        public AssessmentProblemType AssessmentProblemType { get; set; }
    }

}
