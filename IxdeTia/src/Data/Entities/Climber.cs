using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// The signed-in climber; the app keeps a single row and reads it with First.
    /// </summary>
    public class Climber : BaseEntity
    {
        /// <summary>
        /// The server's user id, kept as text.
        /// </summary>
        public string UserId { get; set; }


        [MaxLength(150)]
        public string Firstname { get; set; }


        [MaxLength(150)]
        public string Surname { get; set; }


        [MaxLength(150)]
        public string Nickname { get; set; }


        public string ProfilePictureUrl { get; set; }


        public bool IsGymUser { get; set; }


        public string Role { get; set; }
    }
}
