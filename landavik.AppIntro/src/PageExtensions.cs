using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace landavik.AppIntro
{
    public static class PageExtensions
    {
        /// <summary>
        /// Keeps the page's content inside the iPhone safe area (below the notch and above the
        /// home indicator). This is an iOS platform-specific: only the iOS renderer reads it, so it
        /// changes nothing on other platforms.
        /// </summary>
        public static void SetIPhoneSafeArea(this Xamarin.Forms.Page page)
        {
            page.On<iOS>().SetUseSafeArea(true);
        }
    }
}
