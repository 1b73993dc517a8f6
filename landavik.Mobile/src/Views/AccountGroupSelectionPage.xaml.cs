/*
 * Shows a list of account groups and reloads them through its view model every time the page
 * appears. Tapping a group raises SelectAccountGroup with that entity and then pops the page. When
 * the page is detached from its parent, the view model's message subscriptions are released.
 */
using landavik.Common.ViewModels;
using landavik.Common.Views;
using landavik.Mobile.ViewModels;
using evsaNor.Repository.Entities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountGroupSelectionPage : LANDAVIKContentPageBase
    {

        private readonly AccountGroupSelectionViewModel _vm;
        public event EventHandler<AccountGroupEntity> SelectAccountGroup;

        public AccountGroupSelectionPage()
        {
            InitializeComponent();
            _vm = BaseViewModel.CreateBaseViewModel<AccountGroupSelectionViewModel>(this, null);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _vm.ReloadData();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null Parent means the page was removed from the visual tree.
            if (Parent == null)
            {
                _vm.UnsubscribeMsg();
            }
        }

        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            { 
                if (e.Item is AccountGroupEntity entity)
                {
                    SelectAccountGroup?.Invoke(this, entity);
                }
            }
            // The page pops even when the tapped item is not an AccountGroupEntity.
            await Navigation.PopAsync();
        }
    }
}
