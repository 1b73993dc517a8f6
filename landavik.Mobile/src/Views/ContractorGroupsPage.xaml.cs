/*
 * Code-behind for the contractor groups page: it creates its view model once, reloads data
 * whenever the page appears, unsubscribes the view model's messages when the page is detached, and
 * opens a modal edit form for a tapped group.
 */
using System;
using landavik.Common;
using landavik.Common.Controls;
using landavik.Common.Models;
using landavik.Common.Views;
using landavik.Mobile.Tools;
using landavik.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using evsaNor.Repository.Entities;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractorGroupsPage
    {
        private readonly ContractorGroupsViewModel _vm;

        public ContractorGroupsPage()
        {
            InitializeComponent();
            _vm = BaseViewModel.CreateBaseViewModel<ContractorGroupsViewModel>(this, null);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, including the return from the modal edit form.
            await _vm.ReloadData();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null Parent means the page was removed, so message handling stops then.
            if (Parent == null)
            {
                _vm.UnsubscribeMsg();
            }
        }

        private async void ContractorGroup_Tapped(object sender, ItemTappedEventArgs e)
        {
            // Tapped items that are not a ContractorsGroup are ignored.
            if (e.Item is ContractorsGroup group)
            {
                ContractorGroupEntity entity = new ContractorGroupEntity(group);
                InitParamBundle parameters = new InitParamBundle
                {
                    {"Entity", entity}
                };
                // The form gets its own NavigationPage, so it has a separate navigation stack
                // inside the modal.
                await Navigation.PushModalAsync(new NavigationPage(new ContractorGroupEditFormPage(parameters)));
            }
        }
    }
}
