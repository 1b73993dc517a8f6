/*
 * Code-behind for a Xamarin.Forms page that creates its view model, pops to the navigation root on
 * each msgFamilyDbChanged message, and drops its subscriptions once detached.
 */
using System.ComponentModel;
using landavik.Common.Controls;
using landavik.Common.Tools;
using landavik.Common.ViewModels;
using landavik.Common.Views;
using landavik.Mobile.ViewModels;
using Xamarin.Forms;

namespace landavik.Mobile.Views 
{
    [DesignTimeVisible(false)]
    public partial class AboutPage
    {
        private readonly AboutViewModel _vm;
        public AboutPage()
        {
            InitializeComponent();
            _vm = BaseViewModel.CreateBaseViewModel<AboutViewModel>(this, null);
            // Paired with the Unsubscribe in OnParentSet.
            MessagingCenter.Subscribe<object>(this, LANDAVIKMessages.msgFamilyDbChanged, OnFamilyDbChanged);
        }

        private void OnFamilyDbChanged(object e)
        {
            _vm.NavigationPopToRootAsync();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null Parent means the page was removed, so both subscriptions end here and later
            // messages no longer reach it.
            if (Parent == null)
            {
                _vm.UnsubscribeMsg();
                MessagingCenter.Unsubscribe<object>(this, LANDAVIKMessages.msgFamilyDbChanged);
            }
        }
    }
}
