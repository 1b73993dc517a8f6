// Stand-in for part 004's AFContainerAndroid: the shared registrations, then plain stand-ins for
// the device services that 004 implements for Android.
using System;
using System.Collections.Generic;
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
            builder.RegisterType<HostWebService>().As<IWebService>().SingleInstance();
            builder.RegisterType<HostQuietServices>().As<IKeyboardService>().As<INotificationHubService>()
                .As<ILocationService>().As<IFirebaseAnalyticsService>().SingleInstance();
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

    /// <summary>Records the portal addresses it would open in the device's browser.</summary>
    public class HostWebService : IWebService
    {
        public static readonly List<string> Opened = new List<string>();
        public void RunResetPassword() => Opened.Add("https://portal.example/ResetPasswordRequest");
        public void RunChangePasswordPortalForm() => Opened.Add("https://portal.example/Account/ChangePassword");
        public void RunPortalApp() => Opened.Add("https://portal.example/Account/UserPanel");
    }

    /// <summary>Keyboard, notification hub, location and analytics: nothing to do without a device.</summary>
    public class HostQuietServices : IKeyboardService, INotificationHubService, ILocationService, IFirebaseAnalyticsService
    {
        public void DismissKeyboard() { }
        public void RefreshRegistration(Guid userId) { }
        public void GetCurrentLocation(Action<double?, double?> setLocationData) { }
        public void OpenMapApplication(double lat, double lng, string placeName) { }
        public void LogEvent(string eventName) { }
    }
}
