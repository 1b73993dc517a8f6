/*
 * Confirms a currency amount in a modal page: the view model is built from the init parameters,
 * and Yes, after a prompt when the exchange rate is exactly 1, closes the modal and passes the
 * view model to SaveAmountCurrency.
 */
using System;
using Xamarin.Forms.Xaml;
using landavik.Mobile.ViewModels;
using landavik.Common;
using landavik.Common.ViewModels.Base;
using landavik.Common.Views;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CurrencyAmountPrimaryPage : LANDAVIKContentPageBase
    {
		private readonly CurrencyAmountViewModel _vm;

        public event EventHandler<CurrencyAmountViewModel> SaveAmountCurrency;

        public CurrencyAmountPrimaryPage(InitParamBundle parameters) 
        {	
			InitializeComponent ();
            _vm = CurrencyAmountViewModel.CreateBaseViewModel<CurrencyAmountViewModel>(this, parameters);
		}

        private async void YesNoViewPartial_OnYesClick(object sender, EventArgs e)
        {
            bool bOK = true;
            // Exact decimal match, so a rate of 1.0001 skips the prompt.
            if (_vm.ExchangeRate == 1.0m)
            {
                // The answer is awaited, so No keeps the page open.
                bOK = await DisplayAlert(AppResources.Information, AppResources.ExchangeRateEqualOne, AppResources.BtnYes, AppResources.BtnNo);
            }

            if (bOK)
            {
                await _vm.NavigationPopModalAsync();
                // Raised after the pop completes; with no subscriber nothing happens.
                SaveAmountCurrency?.Invoke(this, _vm);
            }
        }
	}
}
