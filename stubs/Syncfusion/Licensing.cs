// Stand-in for Syncfusion's licensing (not served here): there is no licence to check, so
// registering a key does nothing.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
