// Stand-in for the unserved package Xam.Plugin.Geolocator (Plugin.Geolocator,
// Plugin.Geolocator.Abstractions): the device's GPS, with the members the app uses.
// GetPositionAsync gives the stand-in device's one position, 52.2297,21.0122 (Warsaw).
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        private static readonly GeolocatorImplementation _current = new GeolocatorImplementation();

        public static GeolocatorImplementation Current => _current;
    }

    public class GeolocatorImplementation
    {
        public Task<Position> GetPositionAsync()
        {
            return Task.FromResult(new Position(52.2297, 21.0122));
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
