/*
 * Builds one ReportViewModel per page, passes its period-change command to the period filter,
 * reloads data on each appearance, and drops the chart and message subscriptions once the page
 * leaves its parent.
 */
using landavik.Common.Resources;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportsPage
    {
        private readonly ReportViewModel _vm;

        public ReportsPage()
        {
            InitializeComponent();
            _vm = BaseViewModel.CreateBaseViewModel<ReportViewModel>(this, null);
            // This runs after InitializeComponent because PeriodFilterCtr exists only once the
            // XAML is loaded.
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

            // A non-null Parent means the page was attached rather than removed, so cleanup is
            // skipped.
            if (Parent != null) return;
            _vm.ChartModel = null;
            _vm.UnsubscribeMsg();
        }
    }
}
