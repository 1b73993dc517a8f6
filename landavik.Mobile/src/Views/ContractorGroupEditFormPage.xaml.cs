/*
 * Edits a contractor group through its view model. Saving closes the modal page, and in add mode
 * it then passes the saved entity to a callback the caller supplied. Detaching the page from its
 * parent unsubscribes the view model's messages.
 */
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Common.Views;
using landavik.Mobile.ViewModels.Categories;
using evsaNor.Repository.Entities;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractorGroupEditFormPage : LANDAVIKContentPageBase
    {
        private readonly ContractorsGroupEditViewModel _vm;
        public ContractorGroupEditFormPage(InitParamBundle parameters = null)
        {
            InitializeComponent();
            _vm = BaseViewModel.CreateBaseViewModel<ContractorsGroupEditViewModel>(this, parameters);
        }

        /// <summary>
        /// Optional callback that runs only after an add succeeds, once the modal has been popped.
        /// </summary>
        public Action<ContractorGroupEntity> AddedEntityAction;
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null Parent means the page was removed, so message subscriptions are released
            // here.
            if (Parent == null) _vm.UnsubscribeMsg();
        }
        private async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            // If saving returns false, the page stays open and no callback runs.
            if (await _vm.SaveEntity())
            {
                await _vm.NavigationPopModalAsync();
                if (_vm.IsAdd)
                {
                    AddedEntityAction?.Invoke(_vm.Entity);
                }
            }
        }
    }
}
