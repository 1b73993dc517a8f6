/*
 * Platform contract for reading the device location and opening a map at given coordinates.
 */
using System;
namespace landavik.Common.Services
{
    public interface ILocationService
    {
        /// <summary>
        /// The location comes back through the callback rather than a return value, and either
        /// coordinate may be null.
        /// </summary>
        void GetCurrentLocation(Action<double?, double?> setLocationData);
        void OpenMapApplication(double lat, double lng, string placeName);
    }
}
