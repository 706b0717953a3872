/*
 * Grade row on BaseEntity. Description and VGrade hold up to three characters, Order is a short
 * integer and Active may be null.
 */
using SQLite;

namespace IxdeTia.Data.Entities
{
    public class Grade : BaseEntity
    {

        [MaxLength(3)]
        public string Description { get; set; }


        public bool? Active { get; set; }


        [MaxLength(3)]
        public string VGrade { get; set; }


        public short Order { get; set; }


        public bool AssessmentOnly { get; set; }
    }

}
