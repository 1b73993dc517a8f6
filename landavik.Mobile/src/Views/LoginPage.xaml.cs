using landavik.Common.ViewModels;
using landavik.Common.Views;
using landavik.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : LANDAVIKContentPageBase
    {
        private readonly LoginViewModel _vm;

        /// <summary>
        /// ctor
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the page's XAML is loaded before the view model
            // is tied to it.
            _vm = BaseViewModel.CreateBaseViewModel<LoginViewModel>(this, null);
        }

        /// <summary>
        /// needs to be run to unfreeze buttons if page has been in pageNavigationCache
        /// </summary>
        protected override void OnAppearing()
        {
            _vm.CleanPage();
            base.OnAppearing();
        }

        /// <summary>
        /// cleanup
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Parent is null only once the page is detached, so message subscriptions are dropped
            // then and kept while the page sits in a navigation cache.
            if (Parent == null)
                _vm.UnsubscribeMsg();
        }
    }
}
