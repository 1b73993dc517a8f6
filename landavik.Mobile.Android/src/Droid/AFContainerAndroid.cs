/*
 * Extends the shared Autofac container setup with Android implementations of platform services.
 * Each one is registered as a single instance that is shared for the container's lifetime.
 */
using Autofac;
using landavik.Common;
using landavik.Common.Services;
using landavik.Mobile.Services;

namespace landavik.Mobile.Droid
{
    public class AFContainerAndroid : AFContainer
    {
        protected override void RegisterTypes(ContainerBuilder builder)
        {
            // The base registrations run first. Autofac uses the last registration for a service
            // by default, so these Android types take precedence over any earlier mapping of the
            // same interface.
            base.RegisterTypes(builder);
            builder.RegisterType<Android.Services.AndroidPicturesService>().As<IPicturesService>().SingleInstance();
            builder.RegisterType<Android.Services.AndroidDeviceService>().As<IDeviceService>().SingleInstance();
            builder.RegisterType<Droid.Services.AndroidWebService>().As<IWebService>().SingleInstance();
            builder.RegisterType<Droid.Services.AndroidKeyboardService>().As<IKeyboardService>().SingleInstance();
            builder.RegisterType<landavik.Mobile.Android.Services.AndroidNotificationHubService>().As<INotificationHubService>().SingleInstance();
            builder.RegisterType<landavik.Mobile.Droid.Services.AndroidFirebaseAnalyticsService>().As<IFirebaseAnalyticsService>().SingleInstance();
        }
    }
}
