using IxdeTia.Shared;
using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// A share received from a contact. Items holds the shared ids separated by commas, and
    /// HoldsetupId the setup's ApiId.
    /// </summary>
    public class ShareItem : BaseEntity
    {
        [MaxLength(150)]
        public string Name { get; set; }


        public string Description { get; set; }


        public string Meta { get; set; }


        public string FromId { get; set; }


        public string ToId { get; set; }


        public string Items { get; set; }


        public ShareType ShareType { get; set; }


        public int HoldsetupId { get; set; }


        public int ConfigurationId { get; set; }
    }
}
