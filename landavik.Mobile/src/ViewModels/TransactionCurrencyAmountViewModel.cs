/*
 * Edits one transaction amount in up to three currencies: the primary currency, a "has" currency
 * and an "owed" currency. Two exchange rates link them, each giving primary units per one unit of
 * the other currency. InitializeViewModel must run first to read the opened-from field and the
 * currency codes and ids. InitializeData then loads the starting amounts and derives each rate
 * either from those amounts or from the currency manager. After that, only the amount string
 * matching the opened-from field accepts input, and its setter recomputes the other two amounts
 * through the rates; editing a rate string recomputes the dependent amounts.
 */
using System;
using landavik.Common;
using landavik.Common.ExtensionMethods;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using evsaNor.Repository.Entities;

namespace landavik.Mobile.ViewModels
{
    public class TransactionCurrencyAmountViewModel : BaseViewModel
    {
        /// <summary>
        /// Keys for entries read from the InitParamBundle; the value under OpenedFromKey must parse
        /// as a TransactionCurrencyAmountOpenedFromEnum name.
        /// </summary>
        public const string AmountPrimaryCurrencyKey = "amountPrimaryCurrency";
        public const string AmountHasCurrencyKey = "amountHasCurrency";
        public const string AmountOwedCurrencyKey = "amountOwedCurrency";
        public const string AmountHasCurrencyCodeKey = "amountHasCurrencyCode";
        public const string AmountOwedCurrencyCodeKey = "amountOwedCurrencyCode";
        public const string AmountHasCurrencyIdKey = "amountHasCurrencyId";
        public const string AmountOwedCurrencyIdKey = "amountOwedCurrencyId";
        public const string OpenedFromKey = "OpenedFrom";

        /// <summary>
        /// Chooses which amount string setter is active and which recalculation path a rate edit
        /// takes; it is set only in InitializeViewModel.
        /// </summary>
        private TransactionCurrencyAmountOpenedFromEnum _openedFrom;
        private CurrencyEntity _primaryCurrency;
        private string _currencyHasCode;
        private Guid _currencyHasId;
        private string _currencyOwedCode;
        private Guid _currencyOwedId;

        /// <summary>
        /// Backing fields; the string setters write these directly, while the decimal? setters also
        /// raise change notifications for the matching string.
        /// </summary>
        private decimal? _amountPrimaryCurrency;
        private decimal? _amountHasCurrency;
        private decimal? _amountOwedCurrency;

        /// <summary>
        /// Rates are primary amount per one target unit, so primary = target × rate; for example,
        /// primary 100 and has 20 give a rate of 5.
        /// </summary>
        private decimal? _exchangeRateHas;
        private decimal? _exchangeRateOwed;

        public TransactionCurrencyAmountViewModel()
        {
        }

        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            base.InitializeViewModel(parameters);

            // Missing or unparsable opened-from data throws, because every later branch depends on
            // this value.
            if (parameters.TryGetString(OpenedFromKey, out var openedFrom) 
                && Enum.TryParse<TransactionCurrencyAmountOpenedFromEnum>(openedFrom, out var openedFromEnum))
            {
                _openedFrom = openedFromEnum;
            }
            else
            {
                throw new Exception("No openedFrom parameter");
            }

            if (_openedFrom == TransactionCurrencyAmountOpenedFromEnum.FromPrimaryCurrency)
            {
                Title = AppResources.PrimaryCurrency;
            }
            else
            {
                Title = AppResources.Currency;
            }

            // Needed before InitializeData, which uses its Id to fetch rates, and before the label
            // and visibility properties read it.
            _primaryCurrency = AFContainer.CurrencyManager.GetPrimaryCurrencyEntity();

            // Both ids are compared with Guid.Empty by the visibility properties, so an empty id
            // hides that currency's field.
            _currencyHasCode = parameters.GetString(AmountHasCurrencyCodeKey);
            _currencyHasId = parameters.GetGuid(AmountHasCurrencyIdKey);
            
            _currencyOwedCode = parameters.GetString(AmountOwedCurrencyCodeKey);
            _currencyOwedId = parameters.GetGuid(AmountOwedCurrencyIdKey);
        }

        protected override void InitializeData(InitParamBundle parameters = null)
        {
            base.InitializeData(parameters);

            // The amounts must be set before the rates, because CalculateExchangeRate reads
            // AmountPrimaryCurrency; going through the public setters also updates the displayed
            // strings.
            SetAmount(parameters, AmountPrimaryCurrencyKey, w => AmountPrimaryCurrency = w);
            SetAmount(parameters, AmountHasCurrencyKey, w => AmountHasCurrency = w);
            SetAmount(parameters, AmountOwedCurrencyKey, w => AmountOwedCurrency = w);

            var errRateHas = false;
            var errRateOwed = false;

            ExchangeRateHas = CalculateExchangeRate(AmountHasCurrency, _currencyHasId, out errRateHas);
            ExchangeRateOwed = CalculateExchangeRate(AmountOwedCurrency, _currencyOwedId, out errRateOwed);

            // A single popup covers a failure of either rate or of both.
            if (errRateHas || errRateOwed)
            {
                AFContainer.PopupService.ShowInformation(AppResources.Information, AppResources.ERR_ReadExchangeRate,
                    AppResources.OK);
            }
        }

        /// <summary>
        /// A missing or unparsable key yields null rather than keeping the previous value.
        /// </summary>
        private void SetAmount(InitParamBundle parameters, string key, Action<decimal?> setExpression)
        {
            decimal? amt = null;
            if (parameters.TryGetDecimal(key, out var amount))
            {
                amt = amount;
            }
            setExpression?.Invoke(amt);
        }


        /// <summary>
        /// Prefers a rate implied by the supplied amounts: primary 150 and target 30 give 150 / 30
        /// = 5. When either amount is missing or not positive, it asks the currency manager for the
        /// primary-to-target rate instead. A returned zero sets err and falls back to 1, so amounts
        /// then convert one to one. The finally block clears IsBusy on the early return as well as
        /// on an exception.
        /// </summary>
        private decimal CalculateExchangeRate(decimal? targetCurrencyAmount, Guid targetCurrencyId, out bool err)
        {
            err = false;

            try
            {
                IsBusy = true;

                //calculate rate from input
                if (AmountPrimaryCurrency.HasValue)
                {
                    if (AmountPrimaryCurrency.Value > 0 && targetCurrencyAmount.HasValue && targetCurrencyAmount.Value > 0)
                    {
                        return AmountPrimaryCurrency.Value / targetCurrencyAmount.Value;
                    }
                }

                var res = AFContainer.CurrencyManager.GetExchangeRate(_primaryCurrency.Id, targetCurrencyId).Result;
                if (res == 0.0m)
                {
                    err = true;
                    res = 1.0m;
                }

                return res;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Used when the active input string does not parse. It clears all three amounts through
        /// their setters so every displayed amount empties, and it leaves both rates untouched.
        /// </summary>
        private void SetAmountsToNull()
        {
            AmountPrimaryCurrency = null;
            AmountHasCurrency = null;
            AmountOwedCurrency = null;
        }

        #region Properties

        //amount primary currency
        public decimal? AmountPrimaryCurrency
        {
            get => _amountPrimaryCurrency;
            set
            {
                SetProperty(ref _amountPrimaryCurrency, value);
                OnPropertyChanged(nameof(AmountPrimaryCurrencyString));
            }
        }

        public string AmountPrimaryCurrencyString
        {
            // Null and zero both display as empty; other values use fixed-point "F" formatting
            // under the current culture.
            get => _amountPrimaryCurrency.HasValue && AmountPrimaryCurrency.Value != 0.0m ? _amountPrimaryCurrency.Value.ToString("F") : string.Empty;
            set
            {
                // Acts only when the screen was opened from the primary amount; otherwise input is
                // ignored.
                if (_openedFrom == TransactionCurrencyAmountOpenedFromEnum.FromPrimaryCurrency)
                {
                    // Writes the backing field directly, so no change notification is raised for
                    // the primary amount itself. The other two amounts are then derived from it:
                    // typing 100 with ExchangeRateHas 4 gives a has amount of 100 / 4 = 25.
                    _amountPrimaryCurrency = value.ToDecimal();
                    if (!_amountPrimaryCurrency.HasValue)
                    {
                        SetAmountsToNull();
                        return;
                    }

                    //calculate HasCurrency
                    if (ExchangeRateHas.HasValue && ExchangeRateHas.Value > 0)
                    {
                        AmountHasCurrency = _amountPrimaryCurrency / ExchangeRateHas;
                    }
                    else
                    {
                        AmountHasCurrency = null;
                    }

                    //calculate OwedCurrency
                    if (ExchangeRateOwed.HasValue && ExchangeRateOwed.Value > 0)
                    {
                        AmountOwedCurrency = _amountPrimaryCurrency / ExchangeRateOwed;
                    }
                    else
                    {
                        AmountOwedCurrency = null;
                    }
                }
            }
        }

        // amount has currency
        public decimal? AmountHasCurrency
        {
            get => _amountHasCurrency;
            set
            {
                SetProperty(ref _amountHasCurrency, value);
                OnPropertyChanged(nameof(AmountHasCurrencyString));
            }
        }

        public string AmountHasCurrencyString
        {
            get => _amountHasCurrency.HasValue && _amountHasCurrency.Value != 0.0m ? _amountHasCurrency.Value.ToString("F") : string.Empty;
            set
            {
                // Recomputes primary from has and then owed from that primary, so the order
                // matters. For example, has 25 with rate 4 gives primary 100, and an owed rate of
                // 2 then gives owed 50. If the has rate is missing or not positive, primary
                // becomes null and owed follows.
                if (_openedFrom == TransactionCurrencyAmountOpenedFromEnum.FromHasCurrency)
                {
                    _amountHasCurrency = value.ToDecimal();
                    if (!_amountHasCurrency.HasValue)
                    {
                        SetAmountsToNull();
                        return;
                    }

                    //calculate PrimaryCurrency
                    if (ExchangeRateHas.HasValue && ExchangeRateHas.Value > 0)
                    {
                        AmountPrimaryCurrency = _amountHasCurrency * ExchangeRateHas;
                    }
                    else
                    {
                        AmountPrimaryCurrency = null;
                    }

                    //calculate OwedCurrency
                    if (AmountPrimaryCurrency.HasValue && ExchangeRateOwed.HasValue && ExchangeRateOwed.Value > 0)
                    {
                        AmountOwedCurrency = AmountPrimaryCurrency / ExchangeRateOwed;
                    }
                    else
                    {
                        AmountOwedCurrency = null;
                    }
                }
            }
        }

        // amount owed currency
        public decimal? AmountOwedCurrency
        {
            get => _amountOwedCurrency;
            set
            {
                SetProperty(ref _amountOwedCurrency, value);
                OnPropertyChanged(nameof(AmountOwedCurrencyString));
            }
        }

        public string AmountOwedCurrencyString
        {
            get => _amountOwedCurrency.HasValue && _amountOwedCurrency.Value != 0.0m ? _amountOwedCurrency.Value.ToString("F") : string.Empty;
            set
            {
                if (_openedFrom == TransactionCurrencyAmountOpenedFromEnum.FromOwedCurrency)
                {
                    // Mirrors the has setter with the roles swapped: primary = owed ×
                    // ExchangeRateOwed, then has = primary / ExchangeRateHas.
                    _amountOwedCurrency = value.ToDecimal();
                    if (!_amountOwedCurrency.HasValue)
                    {
                        SetAmountsToNull();
                        return;
                    }

                    //calculate Primary Currency
                    if (ExchangeRateOwed.HasValue && ExchangeRateOwed.Value > 0)
                    {
                        AmountPrimaryCurrency = _amountOwedCurrency * ExchangeRateOwed;
                    }
                    else
                    {
                        AmountPrimaryCurrency = null;
                    }

                    //calculate HasCurrency
                    if (AmountPrimaryCurrency.HasValue && ExchangeRateHas.HasValue && ExchangeRateHas.Value > 0)
                    {
                        AmountHasCurrency = AmountPrimaryCurrency / ExchangeRateHas;
                    }
                    else
                    {
                        AmountHasCurrency = null;
                    }
                }
            }
        }

        // exchange rate has
        public decimal? ExchangeRateHas
        {
            get => _exchangeRateHas;
            set
            {
                SetProperty(ref _exchangeRateHas, value);
                OnPropertyChanged(nameof(ExchangeRateHasString));
            }
        }

        public string ExchangeRateHasString
        {
            // "N4" shows four decimals with group separators; a null rate shows as empty.
            get => _exchangeRateHas?.ToString("N4") ?? string.Empty;
            set
            {
                // Stored in the backing field without a change notification for ExchangeRateHas.
                _exchangeRateHas = value.ToDecimal();
                // Opened from primary: primary stays fixed and the has amount is re-divided.
                // Opened from has: the has amount stays fixed, so primary and then owed are
                // recomputed. Opened from owed: primary was derived from the unchanged owed
                // amount, so only the has amount changes.
                if (_openedFrom == TransactionCurrencyAmountOpenedFromEnum.FromPrimaryCurrency)
                {
                    CalculateAmountCurrencyAfterExchangeRateChange(_exchangeRateHas, w => AmountHasCurrency = w);
                }
                else if (_openedFrom == TransactionCurrencyAmountOpenedFromEnum.FromHasCurrency)
                {
                    CalculatePrimaryAmountAfterExchangeRateChange(AmountHasCurrency, _exchangeRateHas, ExchangeRateOwed, w => AmountOwedCurrency = w);
                }
                else
                {
                    CalculateAmountCurrency2AfterExchangeRateChange(_exchangeRateHas, x => AmountHasCurrency = x);
                }
            }
        }

        // exchange rate owed
        public decimal? ExchangeRateOwed
        {
            get => _exchangeRateOwed;
            set
            {
                SetProperty(ref _exchangeRateOwed, value);
                OnPropertyChanged(nameof(ExchangeRateOwedString));
            }
        }

        public string ExchangeRateOwedString
        {
            get => _exchangeRateOwed?.ToString("N4") ?? string.Empty;
            set
            {
                // Same scheme as ExchangeRateHasString, with the has and owed roles swapped.
                _exchangeRateOwed = value.ToDecimal();
                if (_openedFrom == TransactionCurrencyAmountOpenedFromEnum.FromPrimaryCurrency)
                {
                    CalculateAmountCurrencyAfterExchangeRateChange(_exchangeRateOwed, w => AmountOwedCurrency = w);
                }
                else if (_openedFrom == TransactionCurrencyAmountOpenedFromEnum.FromOwedCurrency)
                {
                    CalculatePrimaryAmountAfterExchangeRateChange(AmountOwedCurrency, _exchangeRateOwed, ExchangeRateHas, w => AmountHasCurrency = w);
                }
                else
                {
                    CalculateAmountCurrency2AfterExchangeRateChange(_exchangeRateOwed, x => AmountOwedCurrency = x);
                }
            }
        }

        /// <summary>
        /// Sets the target amount to primary / rate, or to null when primary is missing or the rate
        /// is missing or not positive.
        /// </summary>
        private void CalculateAmountCurrencyAfterExchangeRateChange(decimal? exchangeRate, Action<decimal?> setValue)
        {
            if (AmountPrimaryCurrency.HasValue && exchangeRate.HasValue && exchangeRate.Value > 0)
            {
                setValue?.Invoke(AmountPrimaryCurrency / exchangeRate);
            }
            else
            {
                setValue?.Invoke(null);
            }
        }

        /// <summary>
        /// For example, amount 25 with rate 4 sets primary to 100, and exchangeRate2 = 2 then
        /// passes 50 to setValue. If the first step yields null, setValue also receives null.
        /// </summary>
        private void CalculatePrimaryAmountAfterExchangeRateChange(decimal? amountCurrency, decimal? exchangeRate,
            decimal? exchangeRate2, Action<decimal?> setValue)
        {
            if (amountCurrency.HasValue && exchangeRate.HasValue && exchangeRate.Value > 0)
            {
                AmountPrimaryCurrency = amountCurrency * exchangeRate;
            }
            else
            {
                AmountPrimaryCurrency = null;
            }

            if (AmountPrimaryCurrency.HasValue && exchangeRate2.HasValue && exchangeRate2.Value > 0)
            {
                setValue?.Invoke(AmountPrimaryCurrency / exchangeRate2);
            }
            else
            {
                setValue?.Invoke(null);
            }
        }

        /// <summary>
        /// Performs the same division as CalculateAmountCurrencyAfterExchangeRateChange; it serves
        /// the rate edit for a currency other than the one opened from.
        /// </summary>
        private void CalculateAmountCurrency2AfterExchangeRateChange(decimal? exchangeRate, Action<decimal?> setValue)
        {
            if (AmountPrimaryCurrency.HasValue && exchangeRate.HasValue && exchangeRate.Value > 0)
            {
                setValue?.Invoke(AmountPrimaryCurrency / exchangeRate);
            }
            else
            {
                setValue?.Invoke(null);
            }
        }

        public string AmountLabel
        {
            // Uses the primary currency's Name, while the other labels use codes.
            get => GenerateAmountLabel(_primaryCurrency.Name);
        }

        public string AmountCurrencyHasLabel
        {
            get => GenerateAmountLabel(_currencyHasCode);
        }

        public string AmountCurrencyOwedLabel
        {
            get => GenerateAmountLabel(_currencyOwedCode);
        }

        /// <summary>
        /// When currencyCode is null or empty, retrieves Amount:; otherwise Amount(currencyCode):
        /// </summary>
        private string GenerateAmountLabel(string currencyCode)
        {
            return string.IsNullOrEmpty(currencyCode) ? $"{AppResources.Amount}:" : $"{AppResources.Amount}({currencyCode}):";
        }

        public string ExchangeRateOwedLabel
        {
            get => GenerateExchangeRateLabel(_currencyOwedCode);
        }

        public string ExchangeRateHasLabel
        {
            get => GenerateExchangeRateLabel(_currencyHasCode);
        }

        private string GenerateExchangeRateLabel(string currencyCode)
        {
            // Follows the GenerateAmountLabel pattern with the Exchange resource text.
            return string.IsNullOrEmpty(currencyCode) ? $"{AppResources.Exchange}:" : $"{AppResources.Exchange}({currencyCode}):";
        }

        public bool IsAmountOwedCurrencyVisible
        {
            // Hidden when no owed currency is set or when it equals the primary currency. When has
            // and owed are the same currency, it is shown only when opened from owed or primary.
            get => _currencyOwedId != Guid.Empty && _currencyOwedId != _primaryCurrency.Id && 
                   (
                       _openedFrom == TransactionCurrencyAmountOpenedFromEnum.FromOwedCurrency ||
                       _openedFrom == TransactionCurrencyAmountOpenedFromEnum.FromPrimaryCurrency ||
                       _currencyHasId == Guid.Empty ||
                       _currencyHasId != _currencyOwedId
                       );
        }

        public bool IsAmountHasCurrencyVisible
        {
            // Paired with IsAmountOwedCurrencyVisible so that one shared currency gets exactly one
            // field. If has and owed share an id, this field shows only when opened from has;
            // opened from owed or primary, only the owed field shows.
            get => _currencyHasId != Guid.Empty && _currencyHasId != _primaryCurrency.Id && (
                       _openedFrom == TransactionCurrencyAmountOpenedFromEnum.FromHasCurrency ||
                       _currencyOwedId == Guid.Empty ||
                       _currencyHasId != _currencyOwedId
                   );
        }

        #endregion
    }
}
