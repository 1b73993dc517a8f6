/*
 * Edits a transfer between two accounts, extending the income and expense edit view model.
 * AccountFromTapCommand picks the Owed account and AccountToTapCommand picks the Has account, and
 * each selection page is given the other side's id. Each side can hold its own foreign-currency
 * amount next to the primary-currency Amount. The two currency amounts mirror each other when both
 * accounts share one non-primary currency, and modal pages can edit all three amounts.
 * LoadFromDBObject fills the properties, Validate requires both accounts, and PrepareDataToSave
 * writes the same Amount to both sides.
 */
using evsaNor.Repository.Entities;
using evsaNor.Sync.ConstantValues;
using landavik.Common;
using landavik.Common.Models;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Views;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    public class TransactionBetweenAccountsViewModel : TransactionInOutViewModel
    {
        public TransactionBetweenAccountsViewModel()
        { }

        #region load data

        public override void LoadFromDBObject()
        {
            base.LoadFromDBObject();

            // Amount is read from the Has side only; PrepareDataToSave stores the same value on
            // both sides, so they match for transfers saved here.
            Amount = _entity.AmountHas;
            // Has is assigned before Owed. If the accounts are set and share a non-primary
            // currency, the Owed setter then copies its value into Has, so a stored mismatch ends
            // with the Owed value on both sides.
            AmountHasCurrency = _entity.AmountCurrencyHas;
            AmountOwedCurrency = _entity.AmountCurrencyOwed;
        }

        #endregion

        #region Validate

        /// <summary>
        /// These flags drive the account colors; Validate sets them and only picking an account
        /// clears them.
        /// </summary>
        bool _accountHasErr = false;
        bool _accountOwedErr = false;

        public override bool Validate(out string msg)
        {
            // The account checks run only when the base checks pass, so the base message takes
            // precedence over the account message.
            bool retValue = base.Validate(out msg);
            if (retValue)
            {
                if (AccountHas == null)
                {
                    _accountHasErr = true;
                    retValue = false;
                    OnPropertyChanged("AccountHasColor");
                }

                if (AccountOwed == null)
                {
                    _accountOwedErr = true;
                    retValue = false;
                    OnPropertyChanged("AccountOwedColor");
                }

                // A set flag means that side had no account at a validation and none has been
                // picked since.
                if (_accountHasErr || _accountOwedErr)
                {
                    msg = AppResources.ERR_ChooseAccount;
                    AFContainer.PopupService.ShowInformation("Fin4Family", msg,  "OK");
                }
            }
            return retValue;
        }

        #endregion

        #region Prepare data to save

        protected override void PrepareDataToSave()
        {
            // Dereferences both accounts, so it relies on Validate having passed. Both sides share
            // one primary-currency Amount, while each side keeps its own currency amount.
            base.PrepareDataToSave();

            _entity.AmountCurrencyOwed = AmountOwedCurrency;
            _entity.AmountCurrencyHas = AmountHasCurrency;

            _entity.IdAccountOwed = AccountOwed.Id;
            _entity.AmountOwed = Amount;

            _entity.IdAccountHas = AccountHas.Id;
            _entity.AmountHas = Amount;
        }

        #endregion

        #region Properties

        public string AccountHasUserFriendly
        {
            get 
            { 
                return AccountHas == null ? string.Empty : AccountHas.Name; 
            }
        }

        public string AccountHasColor
        {
            // Gives the error color while the Has account is still missing after a failed
            // Validate.
            get { return GetErrorColor(_accountHasErr); }
        }

        public string AccountOwedUserFriendly
        {
            get 
            { 
                return AccountOwed == null ? string.Empty : AccountOwed.Name; 
            }
        }

        public string AccountOwedColor
        {
            get { return GetErrorColor(_accountOwedErr); }
        }

        decimal? _amountOwedCurrency;
        public decimal? AmountOwedCurrency
        {
            get
            {
                return _amountOwedCurrency;
            }
            set
            {
                SetProperty(ref _amountOwedCurrency, value);
                OnPropertyChanged("AmountOwedCurrencyString");

                // When both accounts share a currency other than the primary one, the amount is
                // copied to the Has side. The AmountHasCurrency != value test stops the two
                // setters from calling each other endlessly. Example: setting 25 here sets Has to
                // 25, and the Has setter then finds Owed already at 25 and stops.
                if (AccountHas?.CurrencyId != null && AccountHas?.CurrencyId != _primaryCurrency?.Id && AccountOwed?.CurrencyId != null && AccountHas?.CurrencyId == AccountOwed?.CurrencyId && AmountHasCurrency != value)
                {
                    // if has and owed accounts have the same currency, it means that owed amount currency must also be has amount currency
                    AmountHasCurrency = value;
                }
            }
        }

        public string AmountOwedCurrencyString
        {
            get
            {
                // "F" gives fixed-point text with the culture's default number of decimals; null
                // shows as empty text.
                return AmountOwedCurrency?.ToString("F") ?? string.Empty;
            }
        }

        decimal? _amountHasCurrency;
        public decimal? AmountHasCurrency
        {
            get
            {
                return _amountHasCurrency;
            }
            set
            {
                SetProperty(ref _amountHasCurrency, value);
                OnPropertyChanged("AmountHasCurrencyString");

                // Mirror of the guard in the AmountOwedCurrency setter, copying this value to the
                // Owed side.
                if (AccountHas?.CurrencyId != null && AccountHas?.CurrencyId != _primaryCurrency?.Id && AccountOwed?.CurrencyId != null && AccountHas?.CurrencyId == AccountOwed?.CurrencyId && AmountOwedCurrency != value)
                {
                    // if has and owed accounts have the same currency, it means that owed amount currency must also be has amount currency
                    AmountOwedCurrency = value;
                }
            }
        }

        public string AmountHasCurrencyString
        {
            get
            {
                return AmountHasCurrency?.ToString("F") ?? string.Empty;
            }
        }

        public bool IsAmountOwedCurrencyVisible
        {
            // The Owed currency field shows whenever the Owed account uses a currency other than
            // the primary one.
            get => AccountOwed?.CurrencyId != null && AccountOwed?.CurrencyId != _primaryCurrency?.Id;
        }

        public bool IsAmountHasCurrencyVisible
        {
            // The Has field is hidden when both accounts share one currency, because the Owed
            // field then holds the shared amount.
            get => AccountHas?.CurrencyId != null && AccountHas?.CurrencyId != _primaryCurrency?.Id && (AccountOwed?.CurrencyId == null || AccountHas?.CurrencyId != AccountOwed?.CurrencyId);
        }

        public int RowNrHasCurrency
        {
            get
            {
                // Puts the Has field on row 1 when the Owed field takes row 0, and on row 0
                // otherwise.
                return IsAmountOwedCurrencyVisible ? 1 : 0;
            }
        }

        private ICommand accountFromTapCommand;
        public ICommand AccountFromTapCommand
        {
            get
            {
                if (accountFromTapCommand == null)
                {
                    accountFromTapCommand = new Command(async () =>
                    {
                        // The selection page gets the Has account's id under AccountIdToAvoid,
                        // which is the side opposite the one being chosen.
                        InitParamBundle initPar = new InitParamBundle("AccountIdToAvoid", AccountHas?.Id);
                        AccountsSelectionPage page = new AccountsSelectionPage(initPar);
                        await NavigationPushAsync(page);
                        // Each tap creates a new page, so this handler is attached to that page
                        // only.
                        page.SelectEntityAction += SelectFromAccountAction;
                    });
                }
                return accountFromTapCommand;
            }
        }

        void SelectFromAccountAction(Account account)
        {
            // Picking an account clears the flag set by Validate and refreshes that side's color.
            AccountOwed = account;
            _accountOwedErr = false;
            OnPropertyChanged("AccountOwedColor");
        }

        private ICommand accountToTapCommand;
        public ICommand AccountToTapCommand
        {
            get
            {
                if (accountToTapCommand == null)
                {
                    accountToTapCommand = new Command(async () =>
                    {
                        InitParamBundle initPar = new InitParamBundle("AccountIdToAvoid", AccountOwed?.Id);
                        AccountsSelectionPage page = new AccountsSelectionPage(initPar);
                        await NavigationPushAsync(page);
                        page.SelectEntityAction = SelectHasAccountAction;
                    });
                }
                return accountToTapCommand;
            }
        }

        void SelectHasAccountAction(Account account)
        {
            AccountHas = account;
            _accountHasErr = false;
            OnPropertyChanged("AccountHasColor");
        }

        private ICommand transactionCurrencyAmountTapCommand;
        public ICommand TransactionCurrencyAmountTapCommand
        {
            get
            {
                if (transactionCurrencyAmountTapCommand == null)
                {
                    // Passes the current amounts and both accounts' currency names and ids; the
                    // string parameter picks which of three pages opens modally, and any other
                    // value opens nothing.
                    transactionCurrencyAmountTapCommand = new Command<object>(async (param) =>
                     {
                         InitParamBundle initPar = new InitParamBundle {
                            { "amountPrimaryCurrency", Amount },
                            { "amountHasCurrency", AmountHasCurrency },
                            { "amountOwedCurrency", AmountOwedCurrency },
                            { "amountHasCurrencyCode", AccountHas?.Currency?.Name },
                            { "amountHasCurrencyId", AccountHas?.Currency?.Id },
                            { "amountOwedCurrencyCode", AccountOwed?.Currency?.Name },
                            { "amountOwedCurrencyId", AccountOwed?.Currency?.Id }
                         };

                        switch (param as string)
                        {
                            case "Primary":
                                // OpenedFrom records which amount the page was opened for, as the
                                // name of the enum value.
                                initPar["OpenedFrom"] = TransactionCurrencyAmountOpenedFromEnum.FromPrimaryCurrency.ToString();
                                CurrencyAmountTransactionPrimaryPage pagePrimary = new CurrencyAmountTransactionPrimaryPage(initPar);
                                pagePrimary.SaveAmountCurrency += Page_SaveAmountCurrency;
                                await NavigationPushModalAsync(new NavigationPage(pagePrimary));
                                break;
                            case "Has":
                                initPar["OpenedFrom"] = TransactionCurrencyAmountOpenedFromEnum.FromHasCurrency.ToString();
                                CurrencyAmountTransactionHasPage pageHas = new CurrencyAmountTransactionHasPage(initPar);
                                pageHas.SaveAmountCurrency += Page_SaveAmountCurrency;
                                await NavigationPushModalAsync(new NavigationPage(pageHas));
                                break;
                            case "Owed":
                                initPar["OpenedFrom"] = TransactionCurrencyAmountOpenedFromEnum.FromOwedCurrency.ToString();
                                CurrencyAmountTransactionOwedPage pageOwed = new CurrencyAmountTransactionOwedPage(initPar);
                                pageOwed.SaveAmountCurrency += Page_SaveAmountCurrency;
                                await NavigationPushModalAsync(new NavigationPage(pageOwed));
                                break;

                        }
                        
                    });
                }
                return transactionCurrencyAmountTapCommand;
            }
        }

        /// <summary>
        /// Copies the three amounts back in this order. With both accounts in one foreign currency
        /// the setters mirror each other, so the Owed value wins: Has 10 and Owed 12 first make
        /// both 10, then both 12.
        /// </summary>
        private void Page_SaveAmountCurrency(object sender, TransactionCurrencyAmountViewModel vm)
        {
            
            Amount = vm.AmountPrimaryCurrency;
            AmountHasCurrency = vm.AmountHasCurrency;
            AmountOwedCurrency = vm.AmountOwedCurrency;
        }

        #endregion
    }
}
