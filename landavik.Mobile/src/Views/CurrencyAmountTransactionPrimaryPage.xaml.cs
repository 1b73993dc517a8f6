/*
 * A modal page that builds its view model from the given parameters and, on the yes click, closes
 * itself and then passes that view model to SaveAmountCurrency subscribers.
 */
using landavik.Mobile.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CurrencyAmountTransactionPrimaryPage
    {
        public event EventHandler<TransactionCurrencyAmountViewModel> SaveAmountCurrency;

        private readonly TransactionCurrencyAmountViewModel _vm;

        public CurrencyAmountTransactionPrimaryPage(landavik.Common.ViewModels.Base.InitParamBundle parameters)
        {
            InitializeComponent();
            _vm = landavik.Common.ViewModels.BaseViewModel.CreateBaseViewModel<TransactionCurrencyAmountViewModel>(this, parameters);
        }

        private async void YesNoViewPartial_OnYesClick(Object sender, EventArgs e)
        {
            await _vm.NavigationPopModalAsync();
            // Raised only after the awaited modal pop returns, and skipped when nothing has
            // subscribed.
            SaveAmountCurrency?.Invoke(this, _vm);
        }
    }
}
