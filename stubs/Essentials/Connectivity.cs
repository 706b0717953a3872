// Stand-in for Xamarin.Essentials' Connectivity (its netstandard build only throws): always
// Internet, since the app's web API stand-in runs on this machine.
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }
}
