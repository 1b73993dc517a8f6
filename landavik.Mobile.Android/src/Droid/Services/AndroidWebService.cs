/*
 * Opens portal pages in the device browser through the Xamarin.Essentials Launcher.
 * Change-password and user-panel requests both go through RedirectToUrlAction, which builds a
 * token from stored user data and the target address and sends it to the portal's RunApp page.
 * Reset password opens its page directly, with no token.
 */
using landavik.Common;
using evsaNor.Core;
using Xamarin.Essentials;

namespace landavik.Mobile.Droid.Services
{
    public class AndroidWebService : Common.Services.IWebService
    {
        public void RunChangePasswordPortalForm()
        {
            RedirectToUrlAction("ChangePassword");
        }

        public void RunPortalApp()
        {
            RedirectToUrlAction("UserPanel");
        }

        public void RunResetPassword()
        {
            Launcher.OpenAsync("https://portal.example/ResetPasswordRequest");
        }

        public static void RedirectToUrlAction(string urlToRedirect)
        {
            var paramManager = AFContainer.ParamManager;
            
            var userData = paramManager.GetUserData();

            // Entries 1 and 2 of the user data are joined with '~' before encryption, so
            // GetUserData must return at least three entries.
            string tokenData = PasswordHashing.Encrypt(userData[1] + "~" + userData[2]);
            tokenData = tokenData + "~vr~" + $"https://portal.example/Account/" + urlToRedirect;
            // Escaping keeps the colons and slashes of the embedded address, and any such
            // characters in the encrypted text, from breaking the query string.
            tokenData = System.Uri.EscapeDataString(tokenData);

            Launcher.OpenAsync($"https://portal.example/Account/RunApp?token={tokenData}");
        }
    }
}
