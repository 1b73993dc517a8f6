using System;
using landavik.Common.Models;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Common.Views;
using landavik.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    /// <summary>
    /// Page containing a list of selectable accounts
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountsSelectionPage : LANDAVIKContentPageBase
    {
        private readonly AccountsSelectionViewModel _vm;

        /// <summary>
        /// The callback to call when a selection was made
        /// </summary>
        public Action<Account> SelectEntityAction
        {
            // Forwards to the view model, which the constructor always creates, so this can be set
            // right after construction.
            get => _vm.SelectEntityAction;
            set => _vm.SelectEntityAction = value;
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="parameters"></param>
        public AccountsSelectionPage(InitParamBundle parameters = null)
        {
            InitializeComponent();
            _vm = BaseViewModel.CreateBaseViewModel<AccountsSelectionViewModel>(this, parameters);
        }

        /// <summary>
        /// Event when the page gets called
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Reloads on every appearance, not only the first. Because this is async void,
            // exceptions from the reload never reach a caller.
            await _vm.ReloadData();
        }

        /// <summary>
        /// Event that occurs after the parent is set
        /// - basically clean up connections
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Unbind the messages in this case
            if (Parent == null) _vm.UnsubscribeMsg();
        }

        /// <summary>
        /// Event when a list item was selected to return to the caller page
        /// </summary>
        async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Check if it is an account
            if (e.Item is Account account)
                SelectEntityAction?.Invoke(account);
           

            // Pops even when the tapped item is not an Account, so every tap closes the list. The
            // callback runs before the pop.
            await Navigation.PopAsync();
        }
    }
}
