/*
 * Hosts a contractor-selection view model on a compiled Xamarin Forms page, passing the selection
 * callback through to it, reloading its data whenever the page appears, and unsubscribing its
 * messages once the page is detached.
 */
using System;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Common.Views;
using landavik.Mobile.ViewModels;
using Xamarin.Forms.Xaml;
using landavik.Common.Models;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractorSelectionPage : LANDAVIKContentPageBase
    {
        private readonly ContractorsSelectionViewModel _vm;

        /// <summary>
        /// The callback lives on the view model, so whatever is assigned here is what the view
        /// model invokes.
        /// </summary>
        public Action<Contractor> SelectEntityAction
        {
            get { return _vm.SelectEntityAction; }
            set { _vm.SelectEntityAction = value; }
        }

        public ContractorSelectionPage(InitParamBundle parameters = null)
        {
            InitializeComponent();

            _vm = BaseViewModel.CreateBaseViewModel<ContractorsSelectionViewModel>(this, parameters);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _vm.ReloadData();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // A null Parent means the page was removed from its container.
            if (Parent == null)
            {
                _vm.UnsubscribeMsg();
            }
        }
    }
}
