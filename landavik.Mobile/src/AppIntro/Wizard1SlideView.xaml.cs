using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.AppIntro
{
    /// <summary>
    /// Full-page intro slide showing one of the embedded intro images in the slide language.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Wizard1SlideView : ContentView
    {
        public Wizard1SlideView(string imageFile, string lang)
        {
            InitializeComponent();
            SetImage(imageFile, lang);
        }

        /// <summary>
        /// Language of the image shown ("PL" or "EN").
        /// </summary>
        public string Lang { get; private set; }

        /// <summary>
        /// imageFile is a file under Resources/AppIntro, e.g. "EkranyStartowe1_PL.jpg".
        /// </summary>
        public void SetImage(string imageFile, string lang)
        {
            Lang = lang;
            cImage.Source = LANDAVIKImageSlideView.Res2Image(imageFile);
        }
    }
}
