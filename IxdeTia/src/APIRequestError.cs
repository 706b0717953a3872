/*
 * Groups an HTTP status code, stack trace text and message into one settable object.
 */
using System.Net;

namespace IxdeTia
{
    public class ApiRequestError
    {
        public HttpStatusCode Code { get; set; }
        public string StackTrace { get; set; }
        public string Message { get; set; }
    }
}
