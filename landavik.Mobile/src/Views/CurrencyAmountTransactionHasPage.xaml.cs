/*
 * Modal page whose Yes click handler awaits the view model's modal pop and then passes that same
 * view model to SaveAmountCurrency subscribers.
 */
namespace landavik.Mobile.Views {
    using Xamarin.Forms;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CurrencyAmountTransactionHasPage : landavik.Common.Views.LANDAVIKContentPageBase {

        private readonly global::landavik.Mobile.ViewModels.TransactionCurrencyAmountViewModel _vm;

        public event global::System.EventHandler<global::landavik.Mobile.ViewModels.TransactionCurrencyAmountViewModel> SaveAmountCurrency;

        public CurrencyAmountTransactionHasPage(global::landavik.Common.ViewModels.Base.InitParamBundle parameters) {
            this.InitializeComponent();
            // Built after InitializeComponent from this page and the constructor parameters; the
            // handler later reuses this instance.
            this._vm = landavik.Common.ViewModels.BaseViewModel.CreateBaseViewModel<global::landavik.Mobile.ViewModels.TransactionCurrencyAmountViewModel>(this, parameters);
        }

        private async void YesNoViewPartial_OnYesClick(object sender, global::System.EventArgs e) {
            // Hide frame
            await _vm.NavigationPopModalAsync();
            // Raised only after the awaited pop completes; with no subscribers nothing is raised.
            SaveAmountCurrency?.Invoke(this, this._vm);
        }
    }
}
