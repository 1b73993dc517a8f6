/*
 * Shows a list of contractor groups for the user to pick one, with the view model created in the
 * constructor holding the data and the selection callback. The data is reloaded each time the page
 * appears; a tap hands the group to the callback and closes the page.
 */
using landavik.Mobile.ViewModels;
using landavik.Common.ViewModels;
using landavik.Common.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using landavik.Common.Models;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractorGroupsSelectionPage : LANDAVIKContentPageBase
    {
        private readonly ContractorGroupsSelectionViewModel _vm;

        /// <summary>
        /// Stores the callback on the view model, so the page keeps no copy of its own.
        /// </summary>
        public Action<ContractorsGroup> SelectEntityAction
        {
            get { return _vm.SelectEntityAction; }
            set { _vm.SelectEntityAction = value; }
        }

        public ContractorGroupsSelectionPage()
        {
            InitializeComponent();

            _vm = BaseViewModel.CreateBaseViewModel<ContractorGroupsSelectionViewModel>(this, null);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _vm.ReloadData();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null parent means the page has left the navigation tree, so message subscriptions
            // are released here.
            if (Parent == null)
            {
                _vm.UnsubscribeMsg();
            }
        }

        async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is ContractorsGroup entity)
            {
                SelectEntityAction?.Invoke(entity);
            }

            // The page is popped even when the tapped item is not a ContractorsGroup and no
            // callback runs.
            await Navigation.PopAsync();
        }
    }
}
