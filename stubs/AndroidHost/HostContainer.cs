// Stand-in for landavik.Mobile.Android's AFContainerAndroid: the shared registrations, landavik.Mobile.Android's own web, keyboard
// and notification services, then plain stand-ins for the device services that need Android.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Autofac;
using landavik.Common;
using landavik.Common.Services;
using landavik.Mobile.Services;
using Xamarin.Forms;

namespace landavik.Host
{
    public class HostContainer : AFContainer
    {
        /// <summary>The data folder: the app's external files folder on Android.</summary>
        public static string DataDir { get; set; }

        protected override void RegisterTypes(ContainerBuilder builder)
        {
            base.RegisterTypes(builder);
            builder.RegisterType<HostPicturesService>().As<IPicturesService>().SingleInstance();
            builder.RegisterType<HostDeviceService>().As<IDeviceService>().SingleInstance();
            builder.RegisterType<landavik.Mobile.Droid.Services.AndroidWebService>().As<IWebService>().SingleInstance();
            builder.RegisterType<landavik.Mobile.Droid.Services.AndroidKeyboardService>().As<IKeyboardService>().SingleInstance();
            builder.RegisterType<landavik.Mobile.Android.Services.AndroidNotificationHubService>().As<INotificationHubService>().SingleInstance();
            builder.RegisterType<HostQuietServices>().As<ILocationService>().As<IFirebaseAnalyticsService>().SingleInstance();
        }
    }

    /// <summary>Pictures live in a Pictures folder under the data folder.</summary>
    public class HostPicturesService : IPicturesService
    {
        public string GetPictureDir() => Path.Combine(HostContainer.DataDir, "Pictures");
        public void OpenGaleryApplication(string path) => Console.WriteLine($"[gallery] {path}");
    }

    /// <summary>This machine's name, a stable id made from it, and its OS.</summary>
    public class HostDeviceService : IDeviceService
    {
        public string GetDevName() => Environment.MachineName;

        public string GetDevIdent()
        {
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName)), 0, 8).Replace("-", "").ToLowerInvariant();
        }

        public string GetDevOsIdent() => $"{Environment.OSVersion.Platform}-{Environment.OSVersion.Version}";
        public void ChangeStatusBarTheme(OSAppTheme theme, Color statusBarColor) { }
    }

    /// <summary>Location and analytics: nothing to do without a device.</summary>
    public class HostQuietServices : ILocationService, IFirebaseAnalyticsService
    {
        public void GetCurrentLocation(Action<double?, double?> setLocationData) { }
        public void OpenMapApplication(double lat, double lng, string placeName) { }
        public void LogEvent(string eventName) { }
    }
}
