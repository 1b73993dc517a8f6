/*
 * Backs the add/edit form for a single account. It keeps the chosen currency and account group
 * objects in step with the entity's id fields, fills defaults for a new account, and checks group
 * and account number before saving. InitializeViewModel takes the currency and group managers from
 * AFContainer, then runs the base setup and picks the title from IsAdd. The group and currency
 * commands open picker pages and subscribe to their selection events. The handlers assign the
 * selected properties, whose setters write the ids back onto Entity.
 */
using landavik.Common;
using landavik.Common.Managers.DataManagers;
using landavik.Mobile.Views;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Types;
using evsaNor.Sync;
using evsaNor.Sync.Tools;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    public class AccountEditViewModel : BaseViewModels.BaseEditEntityViewModel<AccountEntity, IAccountManager>
    {
        /// <summary>
        /// Both managers stay null until InitializeViewModel assigns them, so members that use them
        /// must not run before it.
        /// </summary>
        private ICurrencyManager _currencyManager;
        private IAccountsGroupManager _accountsGroupManager;

        public AccountEditViewModel()
        {
        }

        private AccountGroupEntity _selectedAccountGroup;

        /// <summary>
        /// Validate checks this object for null, not Entity.GroupId, so a group is only accepted
        /// once it has been resolved to an entity.
        /// </summary>
        public AccountGroupEntity SelectedAccountGroup
        {
            get { return _selectedAccountGroup; }
            set
            {
                _selectedAccountGroup = value;
                // Clearing the selection stores Guid.Empty rather than leaving the previous group
                // id on the entity.
                Entity.GroupId = value?.Id ?? Guid.Empty;
                OnPropertyChanged(nameof(SelectedAccountGroup));
            }
        }

        private CurrencyEntity _selectedCurrency;

        public CurrencyEntity SelectedCurrency
        {
            get { return _selectedCurrency; }
            set
            {
                _selectedCurrency = value;
                // As with the group, a null currency writes Guid.Empty to Entity.CurrencyId.
                Entity.CurrencyId = value?.Id ?? Guid.Empty;
                OnPropertyChanged(nameof(SelectedCurrency));
            }
        }

        public override void InitializeViewModel(Common.ViewModels.Base.InitParamBundle parameters = null)
        {
            // The managers are assigned before the base call so that InitializeData and
            // InitNewEntity, which use the currency manager, find them set if the base setup
            // invokes them.
            _currencyManager = AFContainer.CurrencyManager;
            _accountsGroupManager = AFContainer.AccountsGroupManager;
            base.InitializeViewModel(parameters);
            if (IsAdd)
            {
                Title = AppResources.NewAccount;
            }
            else
            {
                Title = AppResources.EditAccount;
            }
        }

        protected override void InitializeData(Common.ViewModels.Base.InitParamBundle parameters)
        {
            base.InitializeData(parameters);
            // The lookups go through the property setters, so they write the same ids back onto
            // Entity and raise change notifications for the bound pickers.
            SelectedCurrency = _currencyManager.GetEntityById(Entity.CurrencyId);
            SelectedAccountGroup = _accountsGroupManager.GetEntityById(Entity.GroupId);
        }

        public override AccountEntity InitNewEntity(AccountEntity entity)
        {
            // A new account starts in the group idKontoGrupaRachunkiBankowe and in the primary
            // currency.
            entity.GroupId = ConstantValues.idKontoGrupaRachunkiBankowe;
            entity.CurrencyId = _currencyManager.GetPrimaryCurrency().Id;
            return entity;
        }

        public override bool Validate(out string msg)
        {
            // The checks run in order: base rules, then the group, then the account number. Each
            // later check runs only if the earlier ones passed, so msg and the popup report the
            // first failure only.
            bool result = base.Validate(out msg);
            if (result && SelectedAccountGroup == null)
            {
                msg = AppResources.ERR_ChooseAccountGroup;
                result = false;
                AFContainer.PopupService.ShowInformation(AppResources.Fin4Family, msg, AppResources.OK);
            }
            if (result)
            {
                string nrb = Entity.AccountNr;
                // CheckNRB receives the number by ref. On success its possibly rewritten value is
                // stored on Entity, so validation can change the number that gets saved.
                if (Validators.CheckNRB(ref nrb))
                {
                    Entity.AccountNr = nrb;
                }
                else
                {
                    msg = AppResources.IncorrectAccountNo;
                    result = false;
                    AFContainer.PopupService.ShowInformation(AppResources.Fin4Family, msg, AppResources.OK);
                }
            }
            return result;
        }

        private ICommand groupTapCommand;

        public ICommand GroupTapCommand
        {
            get
            {
                if (groupTapCommand == null)
                {
                    // The command is built lazily once and reused. Each execution creates a fresh
                    // picker page and subscribes to that page's own event.
                    groupTapCommand = new Command(async () =>
                    {
                        var page = new AccountGroupSelectionPage();
                        await NavigationPushAsync(page);
                        page.SelectAccountGroup += Page_SelectAccountGroup;
                    });
                }
                return groupTapCommand;
            }
        }

        private void Page_SelectAccountGroup(object sender, AccountGroupEntity accountGroupEntity)
        {
            SelectedAccountGroup = accountGroupEntity;
        }

        private ICommand currencyTapCommand;

        public ICommand CurrencyTapCommand
        {
            get
            {
                if (currencyTapCommand == null)
                {
                    currencyTapCommand = new Command(async () =>
                    {
                        // The currency can only be changed while the account has no transactions.
                        // Otherwise an information popup is shown and no picker opens.
                        if (!_dataManager.HasAccountTransaction(Entity.Id))
                        {
                            var page = new CurrencySelectionPage();
                            await NavigationPushAsync(page);
                            page.SelectEntityAction += Page_SelectCurrency;
                        }
                        else
                        {
                            await AFContainer.PopupService.ShowInformation(AppResources.Information, AppResources.ERR_AccountChangeCurrency, String.Empty);
                        }
                    });
                }
                return currencyTapCommand;
            }
        }

        private void Page_SelectCurrency(CurrencyEntity currencyEntity)
        {
            SelectedCurrency = currencyEntity;
        }

        private ICommand showTransactionsListCommand;

        public ICommand ShowTransactionsListCommand
        {
            get
            {
                if (showTransactionsListCommand == null)
                {
                    showTransactionsListCommand = new Command(async () =>
                    {
                        try
                        {
                            // The transaction list is opened filtered by this account's name,
                            // passed under the key "FilterInfo".
                            var filterInfo = new TransactionFilterInfo() { AccountName = Entity.Name };
                            var page = new TransactionsListPage(new Common.ViewModels.Base.InitParamBundle("FilterInfo", filterInfo));
                            await NavigationPushAsync(page);
                        }
                        catch (Exception ex)
                        {
                            // The failure is logged under the "AccountViewModel" tag and then
                            // thrown again.
                            Common.Logging.LogErrorManager.LogError(ex, "AccountViewModel", nameof(ShowTransactionsListCommand));
                            throw ex;
                        }
                    });
                }
                return showTransactionsListCommand;
            }
        }
    }
}
