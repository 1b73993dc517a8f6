/*
 * Android implementation of the shared location-service interface. As shown, GetCurrentLocation
 * returns without calling setLocationData, and OpenMapApplication returns without launching
 * anything.
 */
using System;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using landavik.Common.Services;

namespace landavik.Mobile.Android.Services
{
    public class AndroidLocationService : ILocationService
    {
        public void GetCurrentLocation(Action<double?, double?> setLocationData)
        {
        }

        public void OpenMapApplication(double lat, double lng, string placeName)
        {
        }
    }
}
