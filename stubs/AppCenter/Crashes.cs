// Stand-in for Microsoft.AppCenter.Crashes (not served here): only the service type that
// AppCenter.Start is given.
namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
    }
}
