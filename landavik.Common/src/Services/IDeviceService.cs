/*
 * Declares device queries that return the device name, identifier and OS identifier as strings. It
 * also declares a call that sets the status bar colour for a given Xamarin.Forms app theme.
 */
namespace landavik.Common.Services
{
    public interface IDeviceService
    {
        /// <summary>
        /// получить имя устройства
        /// </summary>
        /// <returns></returns>
        string GetDevName();
        string GetDevIdent();
        string GetDevOsIdent(); 
        void ChangeStatusBarTheme(Xamarin.Forms.OSAppTheme theme, Xamarin.Forms.Color statusBarColor);
    }
}
