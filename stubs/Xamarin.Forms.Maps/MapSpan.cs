// Stand-in for the unserved package Xamarin.Forms.Maps: MapSpan, a region given by its centre and
// its height and width in degrees.
using System;

namespace Xamarin.Forms.Maps
{
    public sealed class MapSpan
    {
        private const double EarthRadiusKm = 6371.0;
        private const double EarthCircumferenceKm = EarthRadiusKm * 2 * Math.PI;
        // One metre, the smallest span shown.
        private const double MinimumRangeDegrees = 0.001 / EarthCircumferenceKm * 360;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, MinimumRangeDegrees), 90.0);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, MinimumRangeDegrees), 180.0);
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }

        /// <summary>
        /// The span that reaches radius from center in each direction: a degree of latitude is
        /// always the same length, a degree of longitude shrinks with the cosine of the latitude.
        /// </summary>
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            double latitudeDegrees = radius.Kilometers / EarthCircumferenceKm * 360;
            double parallelCircumferenceKm = EarthCircumferenceKm * Math.Cos(center.Latitude * Math.PI / 180.0);
            double longitudeDegrees = radius.Kilometers / parallelCircumferenceKm * 360;
            return new MapSpan(center, 2 * latitudeDegrees, 2 * longitudeDegrees);
        }
    }
}
