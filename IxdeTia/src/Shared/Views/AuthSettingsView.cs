using IxdeTia.Extensions;
using IxdeTia.JsonConvertors;
using Newtonsoft.Json;

namespace IxdeTia.Shared.Views
{
    /// <summary>
    /// The token answer of the authorise endpoint (password or refresh_token grant): the OAuth
    /// tokens and their lifetime, plus the signed-in user's id, names, role and flags.
    /// </summary>
    public class AuthSettingsView
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Lifetime of the access token in seconds.
        /// </summary>
        [JsonProperty("expires_in")]
        [JsonConverter(typeof(JsonIntConverter))]
        public int ExpiresIn { get; set; }

        public string UserId { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Nickname { get; set; }
        public string Role { get; set; }

        [JsonConverter(typeof(JsonBoolConverter))]
        public bool IsCommercial { get; set; }

        [JsonConverter(typeof(JsonBoolConverter))]
        public bool AgreeTerms { get; set; }

        /// <summary>
        /// True when an access token was given for a known user.
        /// </summary>
        public bool IsValid() => AccessToken.IsNotEmpty() && UserId.IsNotEmpty();
    }
}
