/*
 * Summary page: creates its view model, routes period-filter changes to it, reloads data whenever
 * shown, and releases the chart and subscriptions when detached.
 */
using landavik.Common.ViewControls;
using landavik.Common.ViewModels;
using landavik.Common.Views;
using landavik.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SummaryPage : LANDAVIKContentPageBase
    {
        private readonly SummaryViewModel _vm;

        public SummaryPage()
        {
            InitializeComponent();

            _vm = BaseViewModel.CreateBaseViewModel<SummaryViewModel>(this, null);
            // Must follow the view-model creation above, since the command comes from _vm.
            PeriodFilterCtr.PeriodChangedCommand = _vm.PeriodChangedCommand;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            
            PeriodFilterCtr.Appearing();
            await _vm.ReloadData();
        }
        
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Cleanup runs only on detach, when Parent becomes null; attaching keeps the state.
            if (Parent != null) return;

            _vm.ChartModel = null;
            _vm.UnsubscribeMsg();
        }
    }
}
