/*
 * Backs a portal page: its title comes from the "Title" entry of the start bundle, a static helper
 * checks a URL with a HEAD request, and a command pops the page.
 */
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using Xamarin.Essentials;
using System.Windows.Input;
using Xamarin.Forms;
using CommonResources = landavik.Common.Resources.CommonResources;
using landavik.Common;
using Xamarin.Forms.Xaml;
using landavik.Mobile.Views;

namespace landavik.Mobile.ViewModels
{
    public class LANDAVIKPortalViewModel : BaseViewModel
    {
        public LANDAVIKPortalViewModel() : base()
        {

        }

        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            base.InitializeViewModel(parameters);
            // parameters is used directly, so this view model expects a bundle and not the null
            // default.
            Title = parameters.GetString("Title");
        }

        public static bool CheckUrlExist(string url)
        {
            try
            {
                // Blocks the calling thread. Only a final status of 200 returns true; error
                // statuses raise WebException and give false, and other exception types propagate.
                System.Net.HttpWebRequest request = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
                request.Method = "HEAD";
                System.Net.HttpWebResponse response = request.GetResponse() as System.Net.HttpWebResponse;
                System.Net.HttpStatusCode statusCode = response.StatusCode;
                response.Close();
                return (statusCode == System.Net.HttpStatusCode.OK);
            }
            catch (System.Net.WebException)
            {
                return false; //url doesn't exist
            }
        }

        #region Commands

        public ICommand CloseCommand
        {
            get
            {
                // A new Command is created on every get.
                return new Command(async () =>
                {
                    await NavigationPopAsync();
                });
            }
        }
        #endregion
    }
}
