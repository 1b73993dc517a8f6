/*
 * An image slide that loads its pictures from resources embedded in this assembly under the
 * AppIntro folder, both when it is built and when SetImage swaps the picture by file name.
 */
using System.Reflection;
using Xamarin.Forms;

namespace landavik.Mobile.AppIntro
{
    public class LANDAVIKImageSlideView : landavik.AppIntro.Views.ImageSlideView
    {
        public LANDAVIKImageSlideView(string imagePath, string imageTitle = "") : base(Res2Image(imagePath), imageTitle)
        {
           
        }

        public void SetImage(string imagePath)
        {
            // OnLangChange uses this overload to swap in the image for a new language after the
            // slide is built.
            SetImage(Res2Image(imagePath));
        }

		/// <summary>
		/// e.g. "a.jpg" maps to resource "landavik.Mobile.Resources.AppIntro.a.jpg".
		/// </summary>
		public static ImageSource Res2Image(string imagePath)
        {
            return ImageSource.FromResource("landavik.Mobile.Resources.AppIntro." + imagePath,
        typeof(LANDAVIKImageSlideView).GetTypeInfo().Assembly);
        }
    }
}
