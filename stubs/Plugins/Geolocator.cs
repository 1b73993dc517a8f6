// Stand-in for the unserved package Xam.Plugin.Geolocator (Plugin.Geolocator,
// Plugin.Geolocator.Abstractions): the device's GPS, with the members the app uses.
// GetPositionAsync gives the position in the environment setting LANDAVIK_POSITION ("lat,lon",
// invariant decimal points, e.g. "50.0375,22.0049"); unset or unreadable, the fixed default
// position 52.2297,21.0122 (Warsaw).
using System;
using System.Globalization;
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
        public const string PositionSetting = "LANDAVIK_POSITION";
        public const double DefaultLatitude = 52.2297;
        public const double DefaultLongitude = 21.0122;

        public Task<Position> GetPositionAsync()
        {
            var position = new Position(DefaultLatitude, DefaultLongitude);

            string setting = Environment.GetEnvironmentVariable(PositionSetting);
            if (!string.IsNullOrWhiteSpace(setting))
            {
                string[] parts = setting.Split(',');
                if (parts.Length == 2
                    && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                    && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
                {
                    position = new Position(lat, lon);
                }
            }

            return Task.FromResult(position);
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
