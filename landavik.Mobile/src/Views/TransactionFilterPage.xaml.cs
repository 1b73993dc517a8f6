/*
 * Filter page whose filter callback lives on its view model: the constructor builds that model
 * from the init parameters, and detaching the page from its parent makes the model unsubscribe
 * from messages.
 */
using System;
using Xamarin.Forms.Xaml;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Common.Views;
using landavik.Mobile.ViewModels;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionFilterPage : LANDAVIKContentPageBase
    {
        private readonly TransactionFilterViewModel _vm;
                
        /// <summary>
        /// Reads and writes go straight to the view model, which the constructor sets.
        /// </summary>
        public Action<evsaNor.Repository.Types.TransactionFilterInfo> FilterChanged
        {
            get => _vm.FilterChanged;
            set => _vm.FilterChanged = value;
        }
        
        public TransactionFilterPage(InitParamBundle parameters)
        {
            InitializeComponent();
            _vm = BaseViewModel.CreateBaseViewModel<TransactionFilterViewModel>(this, parameters);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            
            // A null Parent means the page was detached.
            if (Parent == null)
            {
                _vm.UnsubscribeMsg();
            }
        }
    }
}
