/*
 * Builds a modal page shown after an update: a background image, then one list entry per line of
 * the localized update description, with lines that start with a tab indented one level deeper;
 * the button closes the page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using landavik.Common.Controls;
using landavik.Mobile.ViewControls;

namespace landavik.Mobile.AppIntro
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateSlideView : landavik.Common.Views.LANDAVIKContentPageBase
    {
        public UpdateSlideView(string imageTitle = "")
        {
            InitializeComponent();
            cImage.Source = LANDAVIKImageSlideView.Res2Image("AfterUpdateTlo.jpg");
            string[] data = AppResources.UpdateSildeDescription.Replace("\r", "").Split(new[] { System.Environment.NewLine }, System.StringSplitOptions.None);
            foreach (string rawLine in data)
            {
                int tabCount = 1;
                string line = rawLine;
                // A leading tab marks a sub-item: "\tFoo\tBar" becomes "FooBar" at indent 2,
                // because every tab is removed, not only the first.
                if (line.IndexOf("\t") == 0)
                {
                    tabCount = 2;
                    line = line.Replace("\t", "");
                }
                cList.Children.Add(new ListLineText(line, tabCount));
            }
        }

        void Button_Clicked(object sender, System.EventArgs e)
        {
            // Closes this page only when it was pushed modally.
            this.Navigation.PopModalAsync();
        }
    }
}
