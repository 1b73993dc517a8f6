/*
 * Shows contractors through a ContractorsViewModel that the page creates for itself. It reloads
 * that model's data whenever the page appears, and unsubscribes its messages once the page is
 * detached from its parent. Tapping an add-list entry passes that entry's value to the view model,
 * while tapping the background hides the list.
 */
using landavik.Common.ViewModels;
using landavik.Common.Views;
using landavik.Mobile.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    /// <summary>
    /// Main page for viewing contractors. 
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractorsPage : LANDAVIKContentPageBase
    {
        private readonly ContractorsViewModel _vm;

        public ContractorsPage()
        {
            InitializeComponent();
            // The view model is created once per page instance, so each later appearance reloads
            // the same instance.
            _vm = BaseViewModel.CreateBaseViewModel<ContractorsViewModel>(this, null);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Refresh data
            await _vm.ReloadData();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // We need to clean-up the subscriptions when the item is being released.
            if (this.Parent == null)
                _vm.UnsubscribeMsg();
        }

        private async void OnAddTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on anything other than a ChoiceListItem are ignored.
            if (e.Item is Models.ChoiceListItem item)
            {
                await _vm.AddListSelect(item.Value);
            }
        }

        private void Background_Tapped(object sender, EventArgs e)
        {
            _vm.AddListVisible = false;
        }
    }
}
