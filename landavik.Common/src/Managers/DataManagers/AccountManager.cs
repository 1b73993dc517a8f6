/*
 * Turns stored account records into Account models by joining each record with its account group,
 * its currency and the cached primary currency, and keeps those records in line with language and
 * primary-currency changes. Group and currency lookups go through helper managers that are created
 * lazily on first use and then reused for the life of this instance. The primary currency is
 * cached on first read, and ChangePrimaryCurrency clears that cache so the next model built picks
 * up the new value. Record changes are written back through UpdateSync, which comes from the
 * repository base.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using evsaNor.Repository.Repositories.AccountRepository;
using evsaNor.Repository.Entities;
using landavik.Common.Models;
using evsaNor.Sync;

using SQLite;

namespace landavik.Common.Managers.DataManagers
{
    public class AccountManager : AccountSqlLiteRepository, IAccountManager
    {
        #region Members for Managers

        /// <summary>
        /// Created on first read of the AccountsGroupManager property, so always go through the
        /// property rather than this field.
        /// </summary>
        private AccountsGroupManager accountsGroupManager;
        private CurrencyManager currencyManager;

        #endregion

        #region Members

        /// <summary>
        /// Cache behind the PrimaryCurrency property; it stays null until first read and is reset
        /// by ChangePrimaryCurrency.
        /// </summary>
        private CurrencyEntity primaryCurrency;
        #endregion

        #region IDataManager
        /// <summary>
        /// Looks up the group and currency on a thread-pool task and blocks until both finish, so
        /// callers get a finished model synchronously. It returns null when either lookup finds
        /// nothing, for example when a record points at a deleted group.
        /// </summary>
        public Account CreateModelFromEntity(AccountEntity entity)
        {
            AccountGroupEntity accountGroupEntity = null;
            CurrencyEntity currencyEntity = null;

            Task.Run(() =>
            {
                accountGroupEntity = AccountsGroupManager.GetEntityById(entity.GroupId);
                currencyEntity = CurrencyManager.GetEntityById(entity.CurrencyId);

            }).Wait();
            

            if (accountGroupEntity != null && currencyEntity != null)
                return new Account(entity, new AccountGroup(accountGroupEntity), new Currency(currencyEntity), PrimaryCurrency);

            return null;
        }

        public Account GetModelById(Guid id)
        {
            var entity = GetEntityById(id);

            if (entity == null)
                return null;

            return CreateModelFromEntity(entity);
        }

        /// <summary>
        /// Filters on the raw entity before building the model, so the group and currency lookups
        /// only run for entities that pass. Entities whose model comes back null are dropped
        /// silently, so the list can be shorter than the number of matching records.
        /// </summary>
        public List<Account> GetModelEntities(bool activeOnly, Func<AccountEntity, bool> CheckFilter = null)
        {
            var ret = new List<Account>();
            foreach (var entity in GetEntities(activeOnly))
            {
                if (CheckFilter == null || CheckFilter(entity))
                {
                    var account = CreateModelFromEntity(entity);
                    if (account != null)
                        ret.Add(account);
                }
            }

            return ret;
        }

        #endregion

        #region Managers

        private AccountsGroupManager AccountsGroupManager
        {
            get 
            {
                if (accountsGroupManager == null)
                {
                    accountsGroupManager = new AccountsGroupManager();
                }

                return accountsGroupManager;
            }
        }

        private CurrencyManager CurrencyManager
        {
            get
            {
                if (currencyManager == null)
                {
                    currencyManager = new CurrencyManager(); ;
                }

                return currencyManager;
            }
        }

        /// <summary>
        /// Read lazily and kept until ChangePrimaryCurrency clears it, so every model built in
        /// between shares the same primary currency.
        /// </summary>
        private CurrencyEntity PrimaryCurrency
        {
            get
            {
                if (primaryCurrency == null)
                {
                    primaryCurrency = CurrencyManager.GetPrimaryCurrency();
                }

                return primaryCurrency;
            }
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Renames the default wallet account when the UI language changes. It compares the name
        /// and description with the resource strings for fromLang and replaces them with the
        /// strings for toLang. For example, a wallet still named with the fromLang text gets the
        /// toLang text if that text is not blank.
        /// </summary>
        public void ChangeDictionaryLanguage(string fromLang, string toLang)
        {
            var fromCulture = CultureInfo.GetCultureInfo(fromLang);
            var f4WalletName = GlobalResource.ResourceManager.GetString("AccountWallet", fromCulture);
            var f4WalletDescription = GlobalResource.ResourceManager.GetString("AccountWalletDescription", fromCulture);

            var toCulture = CultureInfo.GetCultureInfo(toLang);

            // A blank translation leaves the old text in place instead of blanking the account.
            var n_wallet = GlobalResource.ResourceManager.GetString("AccountWallet", toCulture);
            var n_walletDescription = GlobalResource.ResourceManager.GetString("AccountWalletDescription", toCulture);

            foreach (var entity in GetEntities(false))
            {
                var changed = false;
                if (entity.Name == f4WalletName && !string.IsNullOrWhiteSpace(n_wallet))
                {
                    entity.Name = n_wallet;
                    changed = true;
                }
                if (entity.Description == f4WalletDescription && !string.IsNullOrWhiteSpace(n_walletDescription))
                {
                    entity.Description = n_walletDescription;
                    changed = true;
                }
                // Saves and stops at the first entity that changed, so at most one account is
                // updated per call.
                if (changed)
                {
                    UpdateSync(entity);
                    return;
                }
            }
        }

        /// <summary>
        /// Clears the cached primary currency, then moves every account that is not already in the
        /// new primary currency and has no transactions into it. Accounts with transactions keep
        /// their currency, so their stored amounts stay as they are.
        /// </summary>
        public void ChangePrimaryCurrency()
        {
            primaryCurrency = null;
            var primeCurrency = CurrencyManager.GetPrimaryCurrencyEntity();

            var accounts = GetEntities(false);

            foreach (var acc in accounts)
            {
                if (acc.CurrencyId != primeCurrency.Id && !HasAccountTransaction(acc.Id))
                {
                    acc.CurrencyId = primeCurrency.Id;
                    UpdateSync(acc);
                }
            }
        }

        /// <summary>
        /// Asks the transaction manager for transactions filtered by this account id; a single
        /// match is enough to return true.
        /// </summary>
        public bool HasAccountTransaction(Guid id)
        {
            var transactions = AFContainer.TransactionManager.GetTransactions(new evsaNor.Repository.Repositories.TransactionsRepository.GetTransactionsCriteria() { AccountId = id });

            if (transactions.Any())
                return true;

            return false;
        }
        #endregion

        #region ISqlDataManager

        /// <summary>
        /// Explicit interface member that exposes the connection inherited from the repository base
        /// under the interface's name.
        /// </summary>
        SQLiteAsyncConnection ISqlDataManager<Account,AccountEntity>.Connection => Connection;

        #endregion
    }
}
