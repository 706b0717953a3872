/*
 * Fixed display labels for the foot-hold rules, plus the minimum and maximum character lengths for
 * user name, nickname, email and location fields.
 */
namespace IxdeTia.Shared.Helpers
{
    public class Constants
    {
        public const string Feetfollowhands = "Feet follow hands";
        public const string FeetfollowhandsPlusScrewOns = "Feet follow hands + screw ons";
        public const string Screwonsonly = "Screw ons only";
        public const string Footless = "Footless + kickboard";

        public const int MinNameLength = 2;
        /// <summary>
        /// The first-name and last-name minimums reuse MinNameLength, so changing it (2 now) moves
        /// both. Because these are const, callers compile the values in and must be rebuilt to see
        /// a change.
        /// </summary>
        public const int MinFirstnameLength = MinNameLength;
        public const int MaxFirstnameLength = 50;

        public const int MinLastnameLength = MinNameLength;
        public const int MaxLastnameLength = 50;

        public const int MinUsernameLength = 5;
        public const int MaxUsernameLength = 35;

        public const int MinNicknameLength = 3;
        public const int MaxNicknameLength = 35;

        public const int MinEmailLength = 3;
        public const int MaxEmailLength = 80;

        public const int MinCityLength = 2;
        public const int MaxCityLength = 80;

        public const int MinCountryLength = 2;
        public const int MaxCountryLength = 80;
    }
}
