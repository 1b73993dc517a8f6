using Xamarin.Forms;

namespace landavik.Common.Controls
{
    /// <summary>
    /// The bordered content area of a LANDAVIKTabPageControl.
    /// </summary>
    public class LANDAVIKTabPage : LANDAVIKFrame
    {
        public LANDAVIKTabPage()
        {
            VerticalOptions = LayoutOptions.FillAndExpand;
        }
    }
}
