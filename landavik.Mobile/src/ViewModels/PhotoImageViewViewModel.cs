/*
 * Bindable title and image source for a photo view, both set once by the constructor.
 */
using landavik.Common.ViewModels;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    public class PhotoImageViewViewModel : BaseViewModel
	{
		private ImageSource _pathToImage;

		public PhotoImageViewViewModel(string title, ImageSource pathToImage)
		{
			Title = title;
			PathToImage = pathToImage;
		}

		public ImageSource PathToImage
		{
			get { return _pathToImage; }
			set { SetProperty(ref _pathToImage, value); }
		}
	}
}
