/*
 * Shows one slide as an image with an optional caption, set after the XAML controls load; the
 * image can be swapped later.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.AppIntro.Views
{
        [XamlCompilation(XamlCompilationOptions.Compile)]
        public partial class ImageSlideView : ContentView
        {
                public ImageSlideView(ImageSource image, string imageTitle = "")
                {
                        InitializeComponent();

                        // A null or empty title leaves the label untouched, so it keeps whatever
                        // text and visibility the XAML gives it.
                        if (!string.IsNullOrEmpty( imageTitle))
                        {
                                        cLabel.Text = imageTitle;
                                        cLabel.IsVisible = true;
                        }

                        cImage.Source = image;
                }

                /// <summary>
                /// Changes only the image; the caption from the constructor stays.
                /// </summary>
                public void SetImage(ImageSource image)
                {
                        cImage.Source = image;
                }
        }
}
