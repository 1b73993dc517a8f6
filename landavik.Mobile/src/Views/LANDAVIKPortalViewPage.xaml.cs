/*
 * Reads a URL from the page's construction parameters, builds the page's view model and, on every
 * appearance, assigns that URL to vv and reloads it.
 */
using landavik.Common.Views;
using landavik.Mobile.ViewModels;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class LANDAVIKPortalViewPage : LANDAVIKContentPageBase
    {
        private readonly LANDAVIKPortalViewModel _vm;
        private readonly string _urlToShow;

        public LANDAVIKPortalViewPage( Common.ViewModels.Base.InitParamBundle parameters )
        {
            // Stored in a field because the value is only applied in OnAppearing.
            _urlToShow = parameters.GetString( "UrlAddress" );

            InitializeComponent();
            
            // The same parameter bundle is passed on, so the view model also receives the
            // UrlAddress entry.
            _vm = Common.ViewModels.BaseViewModel.CreateBaseViewModel<LANDAVIKPortalViewModel>( this, parameters );
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            vv.Source = _urlToShow;
            vv.Reload();
        }
    }
}
