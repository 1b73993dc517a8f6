/*
 * Hosts a page that builds its own view model from the passed bundle; when the yes button is
 * clicked it awaits NavigationPopModalAsync, then raises SaveAmountCurrency with that view model
 * for subscribers.
 */
using System;
using landavik.Common.Views;
using landavik.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CurrencyAmountTransactionOwedPage : LANDAVIKContentPageBase
    {
        private readonly TransactionCurrencyAmountViewModel _vm;

        public event EventHandler<TransactionCurrencyAmountViewModel> SaveAmountCurrency;

        public CurrencyAmountTransactionOwedPage(landavik.Common.ViewModels.Base.InitParamBundle parameters)
        {
            InitializeComponent();

            _vm = landavik.Common.ViewModels.BaseViewModel.CreateBaseViewModel<TransactionCurrencyAmountViewModel>(this, parameters);
        }

        private async void YesNoViewPartial_OnYesClick(object sender, EventArgs e)
        {
            await _vm.NavigationPopModalAsync();
            // Raised only after the pop completes, so handlers run once the page is closed and get
            // the same view model instance.
            SaveAmountCurrency?.Invoke(this, _vm);
        }
    }
}
