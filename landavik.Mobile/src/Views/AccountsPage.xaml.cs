using System;
using landavik.Common.Views;
using landavik.Common.ViewModels;
using landavik.Mobile.ViewModels;
using landavik.Mobile.ViewControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountsPage : LANDAVIKContentPageBase
    {
        private readonly AccountsViewModel _vm = null;

        public AccountsPage()
        {
            InitializeComponent();

            _vm = BaseViewModel.CreateBaseViewModel<AccountsViewModel>(this, null);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, not only the first, so the balances and the total are
            // reloaded whenever the page is shown again.
            await _vm.ReloadData();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // the unsubscription from messages can only be done with the content page
            // this is done here (basically when it is removed from the stack by popping includes invisible at this moment)
            if (Parent == null)
            {
                _vm.UnsubscribeMsg();
            }
        }

        void AccountDelete_Tapped(object sender, EventArgs e)
        {
            var args = e as TappedEventArgs;

            _vm.DeleteEntityCommand?.Execute(args.Parameter);
        }

        void AccountEdit_Tapped(object sender, EventArgs e)
        {
            var args = e as TappedEventArgs;

            // Both the edit swipe button and a tap on the entry frame route here, so tapping an
            // entry does the same as choosing Edit.
            _vm.SubItemTapCommand?.Execute(args.Parameter); 
        }
    }
}
