/*
 * Converts an amount between the primary currency and one target currency using an exchange rate,
 * which counts primary units per one target unit. InitializeViewModel reads the target currency
 * and the opening mode. InitializeData then loads any given amounts, and CalculateExchangeRate
 * derives or fetches the rate and fills in the missing amount. The opening mode decides which
 * amount the user edits (AmountEditString) and which one is computed (AmountCountedString). Any
 * edit to the edited amount or to the rate recomputes the counted side, and NBPCommand replaces
 * the rate with one from GetBankExchangeRate and recomputes the same way.
 */
using System;
using System.Text;
using System.Windows.Input;
using landavik.Common;
using landavik.Common.ExtensionMethods;
using landavik.Common.Managers.DataManagers;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.CurrencyRepository;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    public class CurrencyAmountViewModel : BaseViewModel
    {
        #region fields

        /// <summary>
        /// Chooses the edited side. With NotConvertible the user edits the primary amount and the
        /// target amount is counted; with any other value the user edits the target amount and the
        /// primary amount is counted.
        /// </summary>
        CurrencyAmountOpenedFromEnum _openedFrom { get; set; }

        CurrencyEntity _primaryCurrency;
        Guid _targetCurrencyId;
        string _targetCurrencyCode;

        decimal? _amountPrimaryCurrency;
        decimal? _amountTargetCurrency;
        /// <summary>
        /// Primary units per one target unit, so primary = target * rate and target = primary /
        /// rate.
        /// </summary>
        decimal? _exchangeRate;

        #endregion

        #region ctor
        public CurrencyAmountViewModel()
        {

        }

        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            base.InitializeViewModel(parameters);

            // CalculateExchangeRate, NBPCommand and the labels all read _primaryCurrency later, so
            // it is set here first.
            _primaryCurrency = AFContainer.CurrencyManager.GetPrimaryCurrencyEntity();

            _targetCurrencyId = parameters.GetGuid("TargetCurrencyId");
            _targetCurrencyCode = parameters.GetString("TargetCurrencyCode");
            // Title is assigned only when OpenedFrom is present and parses as an enum name.
            // Otherwise _openedFrom keeps its default value and Title is not set here.
            if (parameters.TryGetString("OpenedFrom", out var openedFromText))
            {
                if (Enum.TryParse(openedFromText, out CurrencyAmountOpenedFromEnum openedFrom))
                {
                    _openedFrom = openedFrom;
                    if (_openedFrom == CurrencyAmountOpenedFromEnum.NotConvertible)                    
                        Title = AppResources.PrimaryCurrency;                                       
                    else                    
                        Title = AppResources.Currency;                       
                }
            }
        }

        protected override void InitializeData(InitParamBundle parameters)
        {
            base.InitializeData(parameters);
            // A missing amount is stored as null rather than left over from before, so
            // CalculateExchangeRate can tell which side was supplied.
            if (parameters.TryGetDecimal("amountPrimaryCurrency", out var amountPrimaryCurrency))
            {
                AmountPrimaryCurrency = amountPrimaryCurrency;
            }
            else
            {
                AmountPrimaryCurrency = null;
            }
            if (parameters.TryGetDecimal("amountTargetCurrency", out var amountTargetCurrency))
            {
                AmountTargetCurrency = amountTargetCurrency;
            }
            else
            {
                AmountTargetCurrency = null;
            }

            // Runs after both amounts are set, because it uses them to derive the rate or to fill
            // in the missing side.
            CalculateExchangeRate();
        }

        private void CalculateExchangeRate()
        {
            try
            {
                IsBusy = true;

                // When both amounts are positive, the rate is derived from them and not fetched:
                // primary 400 and target 100 give 4. Amounts that are zero, negative or missing
                // fall through to the lookup.
                if (AmountPrimaryCurrency != null && AmountPrimaryCurrency > 0.0m && AmountTargetCurrency != null && AmountTargetCurrency > 0.0m)
                {

                    ExchangeRate = AmountPrimaryCurrency.Value / AmountTargetCurrency.Value;
                    return;
                }
                var curManager = AFContainer.CurrencyManager;

                // .Result blocks the calling thread until the lookup finishes. If the lookup
                // fails, the exception leaves this method, and the finally block still resets
                // IsBusy.
                var rate = curManager.GetExchangeRate(_primaryCurrency.Id, _targetCurrencyId).Result;

                // A rate of 0 is treated as a failed lookup. It falls back to 1 so that the later
                // division cannot be by zero. The rate is set once, so the screen never shows the
                // failed 0 in between.
                if (rate == 0.0m)
                {
                    // The popup is queued onto the main thread and not awaited, so the fallback
                    // below goes on without waiting for the user.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        AFContainer.PopupService.ShowInformation(AppResources.Information, AppResources.ERR_ReadExchangeRate, AppResources.OK);
                    });
                    rate = 1.0m;

                }
                ExchangeRate = rate;


                // Fills in the missing side from the given one, preferring the primary amount.
                // Primary 400 with rate 4 sets target to 100; with only target 100 given, primary
                // becomes 400. With neither given, both stay null.
                if (ExchangeRate != 0.0m)
                {
                    if (AmountPrimaryCurrency != null)
                        AmountTargetCurrency = AmountPrimaryCurrency / ExchangeRate;
                    else if (AmountTargetCurrency != null)
                        AmountPrimaryCurrency = AmountTargetCurrency * ExchangeRate;
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region properties

        public decimal? AmountPrimaryCurrency
        {
            get { return _amountPrimaryCurrency; }
            set
            {
                // Notifies whichever string shows this amount: the edit string in NotConvertible
                // mode, otherwise the counted string.
                SetProperty(ref _amountPrimaryCurrency, value);
                if(_openedFrom == CurrencyAmountOpenedFromEnum.NotConvertible)
                    OnPropertyChanged("AmountEditString");
                else
                    OnPropertyChanged("AmountCountedString");
            }
        }

        public decimal? AmountTargetCurrency
        {
            get { return _amountTargetCurrency; }
            set
            {
                // The target amount is treated as edited only for FromAccountCurrency, so only
                // that mode refreshes AmountEditString; every other mode refreshes
                // AmountCountedString.
                SetProperty(ref _amountTargetCurrency, value);
                if (_openedFrom == CurrencyAmountOpenedFromEnum.FromAccountCurrency)
                    OnPropertyChanged("AmountEditString");
                else
                    OnPropertyChanged("AmountCountedString");
            }
        }

        public string AmountEditString
        {
            get
            {
                // Both zero and null show as an empty box. Other values use the "F" fixed-point
                // format with the culture's default digits, e.g. 12.5 becomes 12.50 when that
                // default is two.
                var returnValue = _openedFrom == CurrencyAmountOpenedFromEnum.NotConvertible ? AmountPrimaryCurrency : AmountTargetCurrency;
                    if (returnValue != null && returnValue != 0.0m)
                        return returnValue.Value.ToString("F");
                    return string.Empty;
            }
            set
            {
                if (_openedFrom == CurrencyAmountOpenedFromEnum.NotConvertible)
                {
                    // The edited side is written to its field, not its property, so the box being
                    // typed into gets no notification. Only the counted side goes through its
                    // setter, which refreshes AmountCountedString.
                    _amountPrimaryCurrency = value.ToDecimal();
                    // Without a positive rate, the counted side is cleared rather than computed.
                    if (AmountPrimaryCurrency != null && _exchangeRate != null && _exchangeRate.Value > 0.0m)                                            
                        AmountTargetCurrency = AmountPrimaryCurrency / _exchangeRate.Value;                    
                    else                    
                        AmountTargetCurrency = null;                    
                }
                else
                {
                    // Mirrors the branch above for the target side: target 25 with rate 4 sets the
                    // primary amount to 100.
                    _amountTargetCurrency = value.ToDecimal();

                    if (AmountTargetCurrency != null && _exchangeRate != null && _exchangeRate.Value > 0.0m)
                        AmountPrimaryCurrency = AmountTargetCurrency * _exchangeRate.Value;
                    else
                        AmountPrimaryCurrency = null;                    
                }
            }                            
        }


        public string AmountCountedString
        {
            get
            {
                // Shows the side the user does not edit, the reverse of AmountEditString, with the
                // same empty-on-zero rule.
                var returnValue = _openedFrom == CurrencyAmountOpenedFromEnum.NotConvertible ?  AmountTargetCurrency : AmountPrimaryCurrency;
                if (returnValue != null && returnValue != 0.0m)
                    return returnValue.Value.ToString("F");
                return string.Empty;
            }
        }

        public decimal? ExchangeRate
        {
            get { return _exchangeRate; }
            set
            {
                SetProperty(ref _exchangeRate, value);
                OnPropertyChanged("ExchangeRateString");
            }
        }

        public string ExchangeRateString
        {
            // N4 shows four decimals with group separators, e.g. 4.25 becomes 4.2500. A null rate
            // shows as empty.
            get { return _exchangeRate?.ToString("N4") ?? string.Empty; }
            set
            {
                // Writes the field directly, so neither ExchangeRate nor ExchangeRateString is
                // notified; the amounts are then recomputed from the new rate.
                _exchangeRate = value.ToDecimal();
                
                CalculateAfterChangeExchangeRate();
            }
        }

        /// <summary>
        /// Recomputes the counted amount from the edited one. An edited primary of 400 at rate 4
        /// gives target 100, and an edited target of 100 gives primary 400. If the edited amount is
        /// missing, or the rate is missing, zero or negative, the counted amount is cleared.
        /// </summary>
        void CalculateAfterChangeExchangeRate()
        {            
            if (_openedFrom == CurrencyAmountOpenedFromEnum.NotConvertible)
            {
                if (AmountPrimaryCurrency != null && _exchangeRate != null && _exchangeRate.Value > 0.0m)
                    AmountTargetCurrency = AmountPrimaryCurrency / _exchangeRate.Value;                
                else
                    AmountTargetCurrency = null;                
            }
            else
            {
                if (AmountTargetCurrency != null && _exchangeRate != null && _exchangeRate.Value > 0.0m)
                    AmountPrimaryCurrency = AmountTargetCurrency * _exchangeRate.Value;
                else
                    AmountPrimaryCurrency = null;                
            }
        }

        public string AmountEditLabel
        {
            get
            {
                // The edited-side label uses the primary currency's Name, while the target side
                // uses the code passed in the parameters.
                var currencyCode = _openedFrom == CurrencyAmountOpenedFromEnum.NotConvertible ? _primaryCurrency.Name : _targetCurrencyCode;
                return GenerateAmountLabel(currencyCode);
            }
        }

        public string AmountCountedLabel
        {
            get
            {
                var currencyCode = _openedFrom ==  CurrencyAmountOpenedFromEnum.NotConvertible ? _targetCurrencyCode : _primaryCurrency.Name;
                return GenerateAmountLabel(currencyCode);
            }
        }

        /// <summary>
        /// A null or empty code drops the brackets, giving the Amount text followed by ":".
        /// Otherwise the result is the Amount text, the code in brackets, then ":".
        /// </summary>
        string GenerateAmountLabel(string currencyCode)
        {
            if (string.IsNullOrEmpty(currencyCode))
                return AppResources.Amount + ":";

            return AppResources.Amount + "(" + currencyCode + "):";
        }

        #endregion       

        #region commands
        ICommand nbpCommand;
        /// <summary>
        /// Created on first read and cached in nbpCommand. Like CalculateExchangeRate, it treats a
        /// fetched 0 as a failed lookup, but here the popup is awaited before the rate falls back
        /// to 1.
        /// </summary>
        public ICommand NBPCommand => nbpCommand ?? (nbpCommand = new Command(async () =>
        {
            try
            {
                IsBusy = true;
                ExchangeRate = await AFContainer.CurrencyManager.GetBankExchangeRate(_primaryCurrency.Id,
                    _targetCurrencyId);

                if (ExchangeRate == 0.0m)
                {
                    await AFContainer.PopupService.ShowInformation(AppResources.Information, AppResources.ERR_ReadExchangeRate, AppResources.OK);
                    ExchangeRate = 1.0m;
                }
                // Only the counted side is recomputed, so the amount the user typed is kept.
                this.CalculateAfterChangeExchangeRate();
            }
            finally
            {
                IsBusy = false;
            }
        }));

        #endregion
    }
}
