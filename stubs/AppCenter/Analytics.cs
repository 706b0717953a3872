// Stand-in for Microsoft.AppCenter.Analytics (not served here): only the service type that
// AppCenter.Start is given.
namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
    }
}
