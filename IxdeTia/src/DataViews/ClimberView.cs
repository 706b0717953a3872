/*
 * Holds a climber's profile for binding and writes it back to storage. The picture URL and the
 * name fields raise change notifications through BaseNotify. Update copies every profile field
 * onto the first climber row of ClimberRepository and saves that row.
 */
using System;
using System.Linq;
using IxdeTia;
using IxdeTia.Extensions;
using Newtonsoft.Json;

namespace IxdeTia.DataViews
{
    public class ClimberView : BaseView
    {
        #region Public properties

        public String Role { get; set; }
        public String UserId { get; set; }
        public bool IsGymUser { get; set; }

        private string profilePictureUrl;
        private string firstname;
        private string surname;
        private string nickname;
        public string ProfilePictureUrl
        {
            get { return profilePictureUrl; }
            // Passes raiseIfTheSame as true, so assigning the same URL again still raises a
            // notification.
            set { SetPropertyChanged(ref profilePictureUrl, value, true); }
        }

        public string Nickname
        {
            get { return nickname; }
            // Also raises ClimberString, because that computed value depends on Nickname and would
            // otherwise go stale in bindings.
            set { SetPropertyChanged(ref nickname, value); SetPropertyChanged("ClimberString"); }
        }

        public string Firstname
        {
            get { return firstname; }
            set { SetPropertyChanged(ref firstname, value); }
        }

        public string Surname
        {
            get { return surname; }
            set { SetPropertyChanged(ref surname, value); }
        }

        public void Update()
        {
            // Takes the first stored climber, not the row matching this view's Id.
            var climber = App.Workunit.ClimberRepository.First();
            climber.Firstname = Firstname;
            climber.Surname = Surname;
            climber.ProfilePictureUrl = ProfilePictureUrl;
            climber.Nickname = Nickname;
            climber.UserId = UserId;
            climber.IsGymUser = IsGymUser;
            climber.Role = Role;
            App.Workunit.ClimberRepository.Update(climber);
        }


        public string ClimberString
        {
            get
            {
                return !Nickname.IsEmpty() ? Nickname : "Signed in?";
            }
        }

        /// <summary>
        /// Kept out of JSON; true only when the view has a positive Id and a non-empty Nickname.
        /// </summary>
        [JsonIgnore]
        public bool IsValid { get { return Id > 0 && Nickname.IsNotEmpty(); } }
        #endregion Public properties
    }
}
