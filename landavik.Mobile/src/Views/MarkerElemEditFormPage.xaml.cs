/*
 * Add-or-edit form page for a marker element. The view model is built from optional init
 * parameters and does the saving. After a successful save the modal closes and the entity goes to
 * the add or edit callback. Message subscriptions are released when the page is detached.
 */
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Common.Views;
using landavik.Mobile.ViewModels;
using evsaNor.Repository.Entities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarkerElemEditFormPage : LANDAVIKContentPageBase
    {
        readonly MarkerElemEditViewModel _vm;
        /// <summary>
        /// Invoked only after a successful save and the modal pop.
        /// </summary>
        public Action<MarkerElemEntity> AddedEntityAction;
        public Action<MarkerElemEntity> EditedEntityAction;


        public MarkerElemEditFormPage(InitParamBundle parameters = null)
        {
            InitializeComponent();
            _vm = BaseViewModel.CreateBaseViewModel<MarkerElemEditViewModel>(this, parameters);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null Parent means the page was removed.
            if (Parent == null)
            {
                _vm.UnsubscribeMsg();
            }
        }

        private async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (await _vm.SaveEntity())
                {
                    await _vm.NavigationPopModalAsync();
                    // IsAdd selects which callback gets the saved entity.
                    if (_vm.IsAdd)
                        AddedEntityAction?.Invoke(_vm.Entity);
                    else
                        EditedEntityAction?.Invoke(_vm.Entity);
                }
            }
            catch (Exception ex) { throw ex; }
        }
    }
}
