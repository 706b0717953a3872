// Stand-in for Xamarin.Essentials' VersionTracking (its netstandard build only throws): nothing
// in the app reads the version history, so Track keeps none.
namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        public static void Track()
        {
        }
    }
}
