using IxdeTia.Shared;
using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// A list of problems. HoldsetupId holds the setup's ApiId; State tells the sync what is
    /// still to be sent to the server.
    /// </summary>
    public class MyList : BaseEntity
    {
        [MaxLength(150)]
        public string Name { get; set; }


        public string Description { get; set; }


        public int HoldsetupId { get; set; }


        public int ConfigurationId { get; set; }


        public State State { get; set; }


        public string Color { get; set; }
    }
}
