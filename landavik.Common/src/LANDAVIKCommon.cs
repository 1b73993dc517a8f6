/*
 * Holds one app-wide culture and, when it changes, pushes it to the current thread, to the
 * defaults for new threads, to the CultureInfo statics and to three resource classes, so
 * formatting and localized strings follow the same culture.
 */
using System.Globalization;
using System.Threading;
using landavik.Common.Resources;
using evsaNor.Core.Properties;
using evsaNor.Sync;
using Xamarin.Forms;

namespace landavik.Common
{
	public static class LANDAVIKCommon
	{
		private static CultureInfo _appCurrentCulture = CultureInfo.CurrentCulture;     //Current CULTURE for all app

		/// <summary>
		/// Neither field is touched by the AppCurrentCulture setter, and AppLanguage is read only
		/// once, from the culture at startup.
		/// </summary>
		public static CultureInfo SystemCulture = null;                                //Culture of system
		public static string AppLanguage = CultureInfo.CurrentCulture.Name;            //Name of Language
		public static CultureInfo AppCurrentCulture                                    //Manage global CULTURE for app
        {
			get => _appCurrentCulture;
			set
			{
                // Cultures are compared by name, so assigning a new CultureInfo object for an
                // already active name, such as a second en-US, changes nothing.
                if (_appCurrentCulture.Name != value.Name)
                {
                    _appCurrentCulture = value;

                    Thread.CurrentThread.CurrentCulture = _appCurrentCulture;
                    Thread.CurrentThread.CurrentUICulture = _appCurrentCulture;
                    CultureInfo.DefaultThreadCurrentCulture = _appCurrentCulture;
                    CultureInfo.DefaultThreadCurrentUICulture = _appCurrentCulture;
                    CultureInfo.CurrentCulture = _appCurrentCulture;
                    CultureInfo.CurrentUICulture = _appCurrentCulture;
                    CommonResources.Culture = _appCurrentCulture;
                    GlobalResource.Culture = _appCurrentCulture;
                    evsaNor.Core.Properties.Resources.Culture = _appCurrentCulture;
                }
            }
		}
	}
}
