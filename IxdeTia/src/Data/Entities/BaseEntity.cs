/*
 * Gives derived tables an auto-increment local Id, an indexed ApiId, an insertion time, and
 * nullable update and delete times.
 */
using System;
using SQLite;

namespace IxdeTia.Data.Entities
{
    public abstract class BaseEntity
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }


        [Indexed]
        public int ApiId { get; set; }


        public DateTime DateInserted { get; set; }


        public DateTime? DateUpdated { get; set; }


        public DateTime? DateDeleted { get; set; }
    }
}
