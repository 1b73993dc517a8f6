using landavik.AppIntro;
using Xamarin.Forms;

namespace landavik.Common.Views
{
    /// <summary>
    /// Base content page that applies the iPhone safe area <para />
    /// to its padding on creation.
    /// </summary>
    public class LANDAVIKContentPageBase : ContentPage
    {
        public LANDAVIKContentPageBase()
            : base()
        {
            // This runs in the constructor, so the padding is applied before derived constructors
            // or XAML set their own values.
            this.SetIPhoneSafeArea();
        }
    }
}
