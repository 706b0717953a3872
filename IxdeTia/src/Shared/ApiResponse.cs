/*
 * Holds an API reply: an untyped Parameter, a Message, an ApiStatus and an ApiId that may be null.
 */
using Newtonsoft.Json;

namespace IxdeTia.Shared
{
    /// <summary>
    /// Represents an api response
    /// </summary>
    /// 
    public class ApiResponse
    {
        public object Parameter { get; set; }

        public string Message { get; set; }

        public ApiStatus Status { get; set; }

        public int? ApiId { get; set; }

    }
}
