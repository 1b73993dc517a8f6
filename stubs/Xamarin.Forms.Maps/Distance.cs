// Stand-in for the unserved package Xamarin.Forms.Maps: Distance, a length on the map.
namespace Xamarin.Forms.Maps
{
    public struct Distance
    {
        private const double MetersPerKilometer = 1000.0;

        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public double Kilometers => Meters / MetersPerKilometer;

        public static Distance FromMeters(double meters)
        {
            return new Distance(meters);
        }
    }
}
