/*
 * Shows one image under a title: the constructor hands both values to a view model, which becomes
 * the page's binding context.
 */
using landavik.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoImageViewPage : Common.Views.LANDAVIKContentPageBase
    {
        private PhotoImageViewViewModel _vm;
        public PhotoImageViewPage(string title, ImageSource pathToImage)
        {
            InitializeComponent();

            _vm = new PhotoImageViewViewModel(title,pathToImage);
            // Set after InitializeComponent, so the bindings the XAML creates resolve against this
            // view model.
            BindingContext = _vm;
        }
    }
}
