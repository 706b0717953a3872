/*
 * Profile of the signed-in user as sent and received in JSON, with FullName and FullLocation
 * computed on demand and kept out of serialization. IsValid checks the identity, name, location,
 * email, age and gender fields against length and range limits. ToString serializes every field
 * with default settings.
 */
using IxdeTia.Extensions;
using Newtonsoft.Json;
using System;

namespace IxdeTia.Shared.Views
{
    /// <summary>
    /// Represents the profile of the signed-in user.
    /// </summary>
    public class MyProfileView
    {
        public string Id { get; set; }

        public string Firstname { get; set; }

        public string Lastname { get; set; }

        public string Nickname { get; set; }

        public string Username { get; set; }

        public string BiographicalInfo { get; set; }

        public string Country { get; set; }

        public string City { get; set; }

        public string ImageUrl { get; set; }

        public string Email { get; set; }

        public Int16 Age { get; set; }

        public string Gender { get; set; }

        public bool IsCompetitor { get; set; }

        public bool HasOwnMoonBoard { get; set; }

        public bool AgreeTerms { get; set; }

        public bool CanShareData { get; set; }

        public bool SubscribeToMarketingEmails { get; set; }

        /// <summary>
        /// Get Full name.
        /// </summary>
        [JsonIgnore]
        public string FullName => Firstname + " " + Lastname;

        /// <summary>
        /// Get Full name of location country and city.
        /// </summary>
        [JsonIgnore]
        public string FullLocation => City + ", " + Country;

        public bool IsValid()
        {
            Guid guid;
            // TryParse leaves guid as Guid.Empty when Id is null or malformed, and its true or
            // false result is not used.
            Guid.TryParse(Id, out guid);

            // Lengths are counted after trimming, and null or whitespace-only strings fail, so a
            // Nickname of "  Al  " trims to 2 characters and fails the 3 to 35 range. Age must be
            // 1 to 79, and BiographicalInfo and ImageUrl are not checked.
            return guid.IsNotNull() && Firstname.IsBetweenMinAndMaxLength(2, 50)
                && Lastname.IsBetweenMinAndMaxLength(2, 50)
                && Nickname.IsBetweenMinAndMaxLength(3, 35)
                         && Username.IsBetweenMinAndMaxLength(5, 35)
                         && Country.IsBetweenMinAndMaxLength(2, 80)
                         && City.IsBetweenMinAndMaxLength(2, 80)
                         && Email.IsBetweenMinAndMaxLength(3, 80)
                && Age > 0 && Age < 80
                && Gender.IsNotEmpty();
        }
        /// <summary>
        /// Convenience method for Json Serialization.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // No settings are passed, so null strings are written as JSON null.
            return JsonConvert.SerializeObject(this);
        }
    }
}
