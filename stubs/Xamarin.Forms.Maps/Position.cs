// Stand-in for the unserved package Xamarin.Forms.Maps: Position, a geographic point in degrees.
using System;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        /// <summary>
        /// Latitude is clamped to [-90, 90] and longitude to [-180, 180].
        /// </summary>
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            Longitude = Math.Min(Math.Max(longitude, -180.0), 180.0);
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }
}
