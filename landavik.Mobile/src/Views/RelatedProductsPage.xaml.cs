/*
 * Loads the page's XAML, then creates a related-products list view model from the given parameters
 * and the FocusableCtrl control.
 */
using Xamarin.Forms;

using landavik.Mobile.ViewModels;
using landavik.Common.ViewModels.Base;

namespace landavik.Mobile.Views
{
    public partial class RelatedProductsPage : Common.Views.LANDAVIKContentPageBase
    {
        public RelatedProductsPage(InitParamBundle parameters)
        {
            InitializeComponent();

            _vm = CreateLANDAVIKBaseListViewModel<RelatedProductsViewModel>(parameters, FocusableCtrl);
        }
    }
}
