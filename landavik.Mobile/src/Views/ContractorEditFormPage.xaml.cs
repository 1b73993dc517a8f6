/*
 * Edits a contractor through a view model built from the page and its init parameters; a
 * successful save closes the modal page, and an add also hands the new entity to a callback.
 */
using landavik.Common.Resources;
using landavik.Common.ViewModels.Base;
using landavik.Common.Views;
using landavik.Mobile.ViewModels.Categories;
using System;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractorEditFormPage : LANDAVIKContentPageBase
    {
        private readonly ContractorEditViewModel _vm;
        /// <summary>
        /// Optional; a null value skips the callback.
        /// </summary>
        public Action<evsaNor.Repository.Entities.ContractorEntity> AddedEntityAction;
        public ContractorEditFormPage(InitParamBundle parameters)
        {
            InitializeComponent();
            _vm = ContractorEditViewModel.CreateBaseViewModel<ContractorEditViewModel>(this, parameters);
        }
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null Parent means the page has left the navigation tree, so message subscriptions
            // are released here.
            if (Parent == null)
            {
                _vm.UnsubscribeMsg();
            }
        }

        //EventHandlers
        //********************

        private async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            // A false result keeps the page open and skips the callback.
            if (await _vm.SaveEntity())
            {
                await _vm.NavigationPopModalAsync();
                // Runs after the pop, and only when adding.
                if (_vm.IsAdd)
                {
                    AddedEntityAction?.Invoke(_vm.Entity);
                }
            }

        }
    }
}
