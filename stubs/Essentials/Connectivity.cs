// Stand-in for Xamarin.Essentials' Connectivity (its netstandard build only throws): reads this
// machine's network interfaces. The loopback interface counts, because the app's web API
// stand-in runs on this machine.
namespace Xamarin.Essentials
{
    using System.Linq;
    using System.Net.NetworkInformation;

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
        public static NetworkAccess NetworkAccess =>
            NetworkInterface.GetAllNetworkInterfaces().Any(it =>
                it.OperationalStatus == OperationalStatus.Up ||
                (it.NetworkInterfaceType == NetworkInterfaceType.Loopback && it.OperationalStatus == OperationalStatus.Unknown))
                ? NetworkAccess.Internet
                : NetworkAccess.None;
    }
}
