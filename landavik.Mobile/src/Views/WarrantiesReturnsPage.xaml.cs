/*
 * Shows a warranties-and-returns page backed by a view model built from its launch parameters;
 * saving closes the modal and hands the view model's mode and value to the SelectValue callback,
 * and detaching the page drops the view model's message subscriptions.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.ViewModels;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarrantiesReturnsPage : Common.Views.LANDAVIKContentPageBase
    {
        WarrantiesReturnsViewModel _vm;

        public WarrantiesReturnsPage(InitParamBundle parameters)
        {
            InitializeComponent();

            _vm = BaseViewModel.CreateBaseViewModel<WarrantiesReturnsViewModel>(this, parameters);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Support for remove page in non-navigation
            if (Parent == null)
                _vm.UnsubscribeMsg();
        }

        // Cancel not need. Use from master action
        // New form cancel not needed too - it from ModalNavigationBack
        async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            await _vm.NavigationPopModalAsync();
            // Runs after the modal is popped; if no handler is attached, the result is discarded.
            SelectValue?.Invoke(_vm.ViewMode, _vm.GetValue());
        }

        public Action<ViewModels.WarrantiesReturnsEnum, int> SelectValue;
    }
}
