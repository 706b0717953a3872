// Stand-in for Xamarin.Essentials' Map (its netstandard build only throws): there is no maps app
// here, so it prints the place it would open.
namespace Xamarin.Essentials
{
    using System;
    using System.Globalization;
    using System.Threading.Tasks;

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Map: open {0} at {1}, {2}", options?.Name, location.Latitude, location.Longitude));
            return Task.CompletedTask;
        }
    }
}
