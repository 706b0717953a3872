using IxdeTia.ViewModels;
using System;

namespace IxdeTia.Shared.Views
{
    /// <summary>
    /// Represents a user in the contacts list.
    /// </summary>
    public class MoonBoardUserView
    {
        /// <summary>
        /// The nickname of the sharer. This is how member wants to be addressed.
        /// </summary>
        public string Nickname { get; set; }

        /// <summary>
        /// Firstname of sharer.
        /// </summary>
        public string Firstname { get; set; }

        /// <summary>
        /// Lastname of sharer.
        /// </summary>
        public string Lastname { get; set; }

        /// <summary>
        /// Status, Member with whom you've shared a share
        /// </summary>
        public ContactStatus  Status { get; set; }

        /// <summary>
        /// Id of sharer, uniqueidentifier that can be deserialized.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Id of member, uniqueidentifier that can be deserialized.
        /// </summary>
        public string ActionByMoonId { get; set; }


        /// <summary>
        /// Datetime of insertion
        /// </summary>
        public DateTime? DateInserted { get; set; }

        /// <summary>
        /// Datetime of updated
        /// </summary>
        public DateTime? DateUpdated { get; set; }

        /// <summary>
        /// Datetime of Deletion (soft)
        /// </summary>
        public DateTime? DateDeleted { get; set; }

    }
}
