/*
 * Reports device facts to shared code through the common device-service interface and recolours
 * the system status bar of the current activity. The getters read Android build properties and the
 * secure settings store, and the status bar method works on the window of the activity that
 * CrossCurrentActivity tracks.
 */
using System.Text;
using Android.Provider;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace landavik.Mobile.Android.Services
{
    public class AndroidDeviceService : landavik.Common.Services.IDeviceService
    {
        public string GetDevName()
        {
            return global::Android.OS.Build.Model;
        }

        public string GetDevIdent()
        {
            // Reads ANDROID_ID from the secure settings store through the application context's
            // content resolver.
            return Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }

        public string GetDevOsIdent()
        {
            // Joins the release and SDK level: for example, Release "10" with SdkInt Q gives
            // "Android-10-Q".
            return $"Android-{global::Android.OS.Build.VERSION.Release}-{global::Android.OS.Build.VERSION.SdkInt}";
        }

        public void ChangeStatusBarTheme(OSAppTheme theme, Xamarin.Forms.Color statusBarColor)
        {
            CrossCurrentActivity.Current.Activity.Window.SetStatusBarColor(statusBarColor.ToAndroid());
            // A light theme sets LightStatusBar so the bar shows dark icons, and any other theme
            // clears it. The OR and AND-NOT through int keep every other visibility flag
            // unchanged.
            CrossCurrentActivity.Current.Activity.Window.DecorView.SystemUiVisibility = (global::Android.Views.StatusBarVisibility)(theme == OSAppTheme.Light ? (int)CrossCurrentActivity.Current.Activity.Window.DecorView.SystemUiVisibility | (int)global::Android.Views.SystemUiFlags.LightStatusBar : (int)CrossCurrentActivity.Current.Activity.Window.DecorView.SystemUiVisibility & ~(int)global::Android.Views.SystemUiFlags.LightStatusBar);
        }
    }
}
