/*
 * Holdset row on BaseEntity with a description and a color string that has no length cap.
 */
using SQLite;

namespace IxdeTia.Data.Entities
{
    public class HoldSet : BaseEntity
    {
        [MaxLength(150)]
        public string Description { get; set; }


        public string Color { get; set; }
    }
}
