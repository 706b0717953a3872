/*
 * Deserialization target for a post embed response; AuthorName and AuthorUrl bind to the
 * snake_case JSON fields author_name and author_url.
 */
using Newtonsoft.Json;

namespace IxdeTia.DataViews
{
    public class InstagramPostView
    {
        public string Version { get; set; }
        public string Title { get; set; }
        [JsonProperty("author_name")]
        public string AuthorName { get; set; }
        [JsonProperty("author_url")]
        public string AuthorUrl { get; set; }
        public string Html { get; set; }
    }
}
