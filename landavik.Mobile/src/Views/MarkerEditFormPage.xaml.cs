/*
 * Code-behind for a marker edit page: it builds its view model from the given parameters, saves
 * when the toolbar item is clicked, closes the modal and reports a newly added entity through a
 * callback.
 */
using System;
using landavik.Common.Tools;
using evsaNor.Repository.Entities;
using landavik.Mobile.ViewControls;
using landavik.Mobile.ViewModels.Markers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Common.Views;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarkerEditFormPage : LANDAVIKContentPageBase
    {
        private readonly MarkerEditViewModel _vm;

        public MarkerEditFormPage(InitParamBundle parameters = null)
        {
            InitializeComponent();

            _vm = BaseViewModel.CreateBaseViewModel<MarkerEditViewModel>(this, parameters);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null parent means the page was removed, so message subscriptions are dropped here.
            if (Parent == null)
            {
                _vm.UnsubscribeMsg();
            }
        }

        private async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            // When saving fails, the page stays open.
            if (await _vm.SaveEntity())
            {
                await _vm.NavigationPopModalAsync();
                // The callback may be unset and runs only for additions, after the modal is
                // closed.
                if(_vm.IsAdd) AddedEntityAction?.Invoke(_vm.Entity);
            }
        }

        public Action<MarkerEntity> AddedEntityAction;
    }
}
