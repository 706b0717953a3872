using System.Collections.Generic;
using System.Linq;
using IxdeTia.Extensions;
using Newtonsoft.Json;

namespace IxdeTia.Shared
{
    /// <summary>
    /// Represents an error when building a API HTTP client.
    /// </summary>
    /// 
    public class ApiError
    {
        public string Message { get; set; }

        /// <summary>
        /// Maps the snake_case error fields of the token error response.
        /// </summary>
        [JsonProperty(PropertyName = "error_description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "error")]
        public string Error { get; set; }
        public Dictionary<string, List<string>> ModelState { get; set; }


        /// <summary>
        /// Convenience method for Console applications for example.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var error = string.Empty;

            // With no description, joins all model-state messages one per line; a null ModelState
            // then throws.
            if (Description.IsEmpty())
            {
                error = string.Join(System.Environment.NewLine, ModelState.Values.SelectMany(it => it));
            }
            else
            {
                error = Description;
            }

            return error;
        }
    }
}
