/*
 * Account and registration fields for a user, serialised with Newtonsoft. Each boolean flag goes
 * through JsonBoolConverter. The Password, Username and Email setters trim non-empty input before
 * storing it. Setting Password also overwrites ConfirmPassword with the same trimmed value.
 * ToString serialises every property not marked JsonIgnore.
 */
using IxdeTia.Extensions;
using IxdeTia.JsonConvertors;
using Newtonsoft.Json;

namespace IxdeTia.Shared.Views
{
    public class UserView : BaseView
    {
        private string password;
        private string username;
        private string email;

        public override int Id { get => base.Id; set => base.Id = value; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }

        public short Age { get; set; }
        public string Gender { get; set; }

        [JsonConverter(typeof(JsonBoolConverter))]
        public bool IsGymUser { get; set; }
        [JsonConverter(typeof(JsonBoolConverter))]
        public bool HasOwnMoonBoard { get; set; }
        [JsonConverter(typeof(JsonBoolConverter))]
        public bool AgreeTerms { get; set; }
        [JsonConverter(typeof(JsonBoolConverter))]
        public bool CanShareData { get; set; }
        [JsonConverter(typeof(JsonBoolConverter))]
        public bool SubscribeToMarketingEmails { get; set; }

        public string City { get; set; }
        public string Country { get; set; }

        /// <summary>
        /// Trimming runs before the copy, so "  abc " stores "abc" in both Password and
        /// ConfirmPassword. An empty value is stored as given and leaves ConfirmPassword alone. If
        /// ConfirmPassword is set before a non-empty Password, it is overwritten, including during
        /// deserialisation when it comes earlier in the JSON.
        /// </summary>
        public string Password { get => password; set 
            { 
                if (value.IsNotEmpty())
                {
                    value = value.Trim();
                    ConfirmPassword = value;
                }
                password = value;
            }
        }
        public string ConfirmPassword { get; set; }
        public string Username { get => username; set 
            { 
                // Same rule as Email: only non-empty input is trimmed, and anything else is stored
                // unchanged.
                if (value.IsNotEmpty())
                    value = value.Trim();

                username = value;
            }
        }
        public string Nickname { get; set; }
        public string Email { get => email; set 
            { 
                if (value.IsNotEmpty())
                    value = value.Trim();

                email = value;
            } 
        }

        [JsonIgnore] 
        public bool IsValid => Id > 0 && Nickname.IsNotEmpty();

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
