/*
 * Country row with its own auto-increment key, an indexed ApiId and a description of up to 150
 * characters.
 */
using SQLite;

namespace IxdeTia.Data.Entities
{
    public class Country
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public int ApiId { get; set; }


        [MaxLength(150)]
        public string Description { get; set; }
    }
}
