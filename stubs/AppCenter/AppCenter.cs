// Stand-in for Microsoft.AppCenter (not served here): there is no App Center service to report
// to, so starting it does nothing.
namespace Microsoft.AppCenter
{
    using System;

    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}
