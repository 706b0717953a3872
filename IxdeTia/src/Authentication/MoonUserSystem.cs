/*
 * Holds four string profile fields for the current user and exposes them through IUserProfile.
 * Each property write passes its backing field by reference to the inherited SetPropertyChanged,
 * and nothing else in this class writes these fields.
 */
using IxdeTia.Helpers;
using IxdeTia.Social;

namespace IxdeTia.Authentication
{
    /// <summary>
    /// Holds the signed-in user's identity fields. Each setter notifies through SetPropertyChanged.
    /// </summary>
    public class MoonUserSystem : BaseNotify, IUserProfile
    {
        /// <summary>
        /// These fields start null, so every getter returns null until its setter has run.
        /// </summary>
        string email;
        string profileName;
        string profilePictureUrl;
        string userId;

        public string Email
        {
            get { return email; }
            set
            {
                // The getter simply returns whatever value this by-ref call leaves in email.
                SetPropertyChanged(ref email, value, raiseIfTheSame: false);
            }
        }
        public string ProfileName
        {
            get { return profileName; }
            set
            {
                SetPropertyChanged(ref profileName, value, raiseIfTheSame: false);
            }
        }
        public string ProfilePictureUrl
        {
            get { return profilePictureUrl; }
            set
            {
                // Uses SetPropertyChanged's default raiseIfTheSame argument. The other three
                // setters pass false explicitly.
                SetPropertyChanged(ref profilePictureUrl, value);
            }
        }
        public string UserId
        {
            get { return userId; }
            set
            {
                SetPropertyChanged(ref userId, value, raiseIfTheSame: false);
            }
        }
    }
}
