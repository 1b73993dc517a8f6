/*
 * Keeps the local SQLite store of accounts and maps each row to and from the sync record type
 * `Account`. Queries and writes go through the base repository helpers, and `_dbLock` serialises
 * the locked calls. Balances come from the non-plan transactions that reference an account on
 * either side, and are then written back to the account row. `HasChildren` and `UpdateChildren`
 * keep the transactions, projects and goal payments that point at an account consistent when it is
 * checked for deletion or re-keyed during sync. `SeedData` adds one default account to an empty
 * store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Types;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.CurrencyRepository;
using evsaNor.Repository.Repositories.TransactionsRepository;
using evsaNor.Sync;
using evsaNor.Sync.Types.LANDAVIKDb;
using evsaNor.DataAccess.Exceptions;

namespace evsaNor.Repository.Repositories.AccountRepository
{
    /// <summary>
    /// Inherits the sync flow from the grouped-named base: during `SynchToDb`, an incoming account
    /// is matched first by Id and then by group plus name.
    /// </summary>
    public class AccountSqlLiteRepository : SQLiteSynchGroupedNamedBaseRepository<Account, AccountEntity>, IAccountRepository
	{
        public AccountSqlLiteRepository() : base() { }

        /// <summary>
        /// Returns the Id the entity carries after the base insert, so callers get the key even if
        /// they did not set it.
        /// </summary>
        public Guid AddEntity(AccountEntity account)
        {
            try
            {
                lock (_dbLock)
                {
                    // A duplicate name surfaces as `NameAlreadyExistsException`, which the first
                    // catch rethrows without logging. Every other failure is logged first.
                    AddEntityBase<AccountEntity>(account);
                    return account.Id;
                }
            }
            catch (NameAlreadyExistsException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "AccountSqlLiteRepository", "AddEntity");
                throw ex;
            }

        }

        public void DeleteEntity(Guid idAccount)
        {
            try
            {
                DeleteEntiyBase<AccountEntity>(idAccount);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "AccountSqlLiteRepository", "DeleteEntity");
                throw;
            }
        }

        public AccountEntity GetEntityById(Guid idAccount)
        {
            try
            {
                lock (_dbLock)
                {
                    return GetEntityByIdBase<AccountEntity>(idAccount);
                }

            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "AccountSqlLiteRepository", "GetEntityById");
                throw ex;
            }
        }

        public List<AccountEntity> GetEntities(bool activeOnly)
        {
            // Shortcut with no group or contractor filter. For example, `false` returns all
            // accounts, inactive ones included.
            return GetEntities(new GetAccountsCriteria { OnlyActive = activeOnly });
        }

        public List<AccountEntity> GetEntities(GetAccountsCriteria criteria)
        {
            try
            {
                // Filters in memory after loading every account row. A null criterion field means
                // no filter on that column. For example, {OnlyActive=true, ContractorId=X} rejects
                // rows with Active=0, then keeps only rows whose ContractorId equals X.
                return GetEntityList<AccountEntity>().Where(w =>
                {
                    // With `OnlyActive` false, this test passes for every row, so inactive
                    // accounts are kept.
                    if (!criteria.OnlyActive || w.Active == 1)
                    {
                        if (criteria.AccountGroupId.HasValue == true
                            && criteria.AccountGroupId != w.GroupId)
                        {
                            return false;
                        }

                        // The contractor test is the last one, so its result decides the row once
                        // the group test has passed.
                        if (criteria.ContractorId.HasValue == true)
                        {
                            return criteria.ContractorId == w.ContractorId;
                        }

                        return true;
                    }

                    return false;
                }).ToList();
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "AccountSqlLiteRepository", "GetEntities");
                throw ex;
            }
        }

        public void UpdateEntity(AccountEntity account)
        {
            try
            {
                UpdateEntityBase<AccountEntity>(account);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Declared with `new`, so it runs only when called through this class's type. A call
        /// through the base type runs the base version, which checks only `HasChildren`. This
        /// version also asks a separate transactions repository for rows with this `AccountId`.
        /// </summary>
        public new bool CanDeleteEntity(Guid id)
        {
            try
            {
                TransactionsSqlLiteRepository trRepo = new TransactionsSqlLiteRepository();
                var range = trRepo.GetTransactions(new TransactionsRepository.GetTransactionsCriteria() { AccountId = id });
                // Both the transaction query and `HasChildren` must find nothing before deletion
                // is allowed.
                return !range.Any() && !HasChildren(id);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "AccountSqlLiteRepository", "CanDeleteEntity");
                throw ex;
            }
        }

        /// <summary>
        /// Passing `primaryCurrencyEntity` skips a currency lookup, which `UpdateAccountBalance`
        /// uses to fetch it once for all accounts. A null account returns without touching the
        /// database.
        /// </summary>
        public void CalculateAccountBalance(AccountEntity account, bool externalTransaction = false, CurrencyEntity primaryCurrencyEntity = null)
        {
            if (account == null)
                return;

            //saldo dla walut
            if(primaryCurrencyEntity == null)
                primaryCurrencyEntity = new CurrencySqlLiteRepository().GetPrimaryCurrencyEntity();

            using (TransactionsSqlLiteRepository _repo = new TransactionsSqlLiteRepository())
            {
                // Keeps only rows with `Plan == 0` that name this account as either the has side
                // or the owed side.
                var result = _repo.GetEntityList<TransactionEntity>().Where(w =>
                         (w.IdAccountHas == account.Id ||
                         w.IdAccountOwed == account.Id) && w.Plan == 0
                        ).ToList();

                if (result == null || !result.Any())
                {
                    account.Balance = decimal.Zero;
                    account.BalanceCurrency = decimal.Zero;
                }
                else
                {
                    // Rows with a null amount are skipped. Example: one transaction with
                    // IdAccountHas=A and AmountHas=100, plus one with IdAccountOwed=A and
                    // AmountOwed=30, give a Balance of 100 − 30 = 70. A transaction naming A on
                    // both sides counts on both.
                    var credit = result.Where(w => w.IdAccountOwed == account.Id && w.AmountOwed != null).Sum(s => s.AmountOwed.Value);
                    var debit = result.Where(w => w.IdAccountHas == account.Id && w.AmountHas != null).Sum(s => s.AmountHas.Value);
                    account.Balance = debit - credit;

                    if (account.CurrencyId == primaryCurrencyEntity.Id)
                    {
                        // For an account in the primary currency, the foreign-currency balance is
                        // zero, stored with scale 1 (0.0).
                        account.BalanceCurrency = new decimal(0, 0, 0, false, 1);
                    }
                    else
                    {
                        // Same has-minus-owed rule as above, applied to the currency amounts.
                        var credit2 = result.Where(w => w.IdAccountOwed == account.Id && w.AmountCurrencyOwed != null).Sum(s => s.AmountCurrencyOwed.Value);
                        var debit2 = result.Where(w => w.IdAccountHas == account.Id && w.AmountCurrencyHas != null).Sum(s => s.AmountCurrencyHas.Value);
                        account.BalanceCurrency = debit2 - credit2;
                    }
                }

                #region update konta
                try
                {
                    lock (_dbLock)
                    {
                        // Writes both recalculated balances back to the stored account row.
                        Connection.UpdateAsync(account);
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "AccountSqlLiteRepository", "CalculateAccountBalance");
                    throw ex;
                }
                #endregion 
            }
        }

        public void UpdateAccountBalance(bool externalTransaction = false)
        {
            // Loads every account row, with no active filter.
            var result = GetEntityList<AccountEntity>();
            var primaryCurrencyRecord = new CurrencySqlLiteRepository().GetPrimaryCurrencyEntity();

            foreach (var item in result)
            {
                CalculateAccountBalance(item, externalTransaction, primaryCurrencyRecord);
            }
        }

        protected override AccountEntity ToMobileConvert(Account recSynch)
        {
            AccountEntity recAccountMobile = base.ToMobileConvert(recSynch);

            // `ParentGroup` and `CurrencyInfo` are dereferenced without a null check, so an
            // incoming record must carry both. Contractor and user may be absent and then map to
            // null.
            recAccountMobile.GroupId = Guid.Parse(recSynch.ParentGroup.Id);
            recAccountMobile.AccountNr = recSynch.AccountNumber;
            // Booleans are stored as bytes 1 or 0. `ToSynchConvert` reads any value above 0 as
            // true.
            recAccountMobile.Active =  recSynch.Active ? (byte)1 : (byte)0;
            // Contractor uses the grouped lookup, while user and currency use the plain one.
            // `RecordDeleted` is passed through to each lookup.
            recAccountMobile.ContractorId = recSynch.ContractorInfo?.GetGroupedForeignKeyId<ContractorEntity>(GetCurrentFamilyDb(), recSynch.RecordDeleted);
            recAccountMobile.UserId = recSynch.UserInfo?.GetForeignKeyId<UserEntity>(GetCurrentFamilyDb(),recSynch.RecordDeleted);
            recAccountMobile.CurrencyId =  recSynch.CurrencyInfo.GetForeignKeyId<CurrencyEntity>(GetCurrentFamilyDb(), recSynch.RecordDeleted);
            recAccountMobile.Description = recSynch.Description;
            recAccountMobile.DateOfCreation = recSynch.EstablishmentDate;
            recAccountMobile.Limit = recSynch.Limit;
            recAccountMobile.Name = recSynch.Name;
            recAccountMobile.OrderNumber = recSynch.Order;
            recAccountMobile.DateOfWer = recSynch.VerificationDate;
            recAccountMobile.Description2 = recSynch.Description2;
            recAccountMobile.Availability = recSynch.Availability ? (byte)1 : (byte)0;
            return recAccountMobile;
        }

        protected override Account ToSynchConvert(AccountEntity recMobile)
        {
            Account recAccountSynch = base.ToSynchConvert(recMobile);
            recAccountSynch.ParentGroup = recMobile.GroupId.GetForeignKeyInfo<AccountGroupEntity>(GetCurrentFamilyDb());
            recAccountSynch.AccountNumber = recMobile.AccountNr;
            recAccountSynch.Active = recMobile.Active > 0;
            recAccountSynch.ContractorInfo = recMobile.ContractorId?.GetForeignKeyInfo<ContractorEntity>(GetCurrentFamilyDb());
            recAccountSynch.UserInfo = recMobile.UserId?.GetForeignKeyInfo<UserEntity>(GetCurrentFamilyDb());
            recAccountSynch.CurrencyInfo = recMobile.CurrencyId.GetForeignKeyInfo<CurrencyEntity>(GetCurrentFamilyDb());
            recAccountSynch.Description = recMobile.Description;
            recAccountSynch.EstablishmentDate = recMobile.DateOfCreation;
            recAccountSynch.Limit = recMobile.Limit;
            recAccountSynch.Name = recMobile.Name;
            recAccountSynch.Order = recMobile.OrderNumber;
            recAccountSynch.VerificationDate = recMobile.DateOfWer;
            recAccountSynch.Description2 = recMobile.Description2;
            recAccountSynch.Availability = recMobile.Availability > 0;

            return recAccountSynch;
        }


        /// <summary>
        /// Checks transactions, then projects, then goal payments, and stops at the first table
        /// with a match. Each count blocks on `Wait`.
        /// </summary>
        public override bool HasChildren(Guid idParent, bool bAny = false)
        {
            //określa czy dana encja ma dzieci, które zabraniają wykonać operację
            var resultCount = Connection.Table<TransactionEntity>().CountAsync(x => (x.IdAccountHas == idParent || x.IdAccountOwed == idParent));
            resultCount.Wait();
            bool bRet = resultCount.Result > 0;
            if (!bRet)
            {
                var resultCount2 = Connection.Table<ProjectEntity>().CountAsync(x => (x.AccountId == idParent));
                resultCount2.Wait();
                bRet = resultCount2.Result > 0;
            }
            if (!bRet)
            {
                var resultCount3 = Connection.Table<GoalPaymentEntity>().CountAsync(x => (x.AccountId == idParent));
                resultCount3.Wait();
                bRet = resultCount3.Result > 0;
            }

            return bRet;
        }
        /// <summary>
        /// The base `SynchToDb` calls this after replacing a local account with a same-named
        /// incoming one under another Id. It repoints every foreign key from `idOld` to `idNew`. A
        /// transaction has two account columns, so both are rewritten.
        /// </summary>
        protected override void UpdateChildren(Guid idOld, Guid idNew)
        {
            //query są wykonywane w tabelach dependent bo regula table nie może odnosić się do tabel innych a relacje są odwrotne wiec nie da się po dependend odwoloac się do matki
            UpdateChildrenTable("Transakcja", "TR_ID_KONTO_MA", idOld, idNew);
            UpdateChildrenTable("Transakcja", "TR_ID_KONTO_WN", idOld, idNew);
            UpdateChildrenTable("Projekt", "PR_ID_KONTO", idOld, idNew);
            UpdateChildrenTable("CelWplata", "CWP_ID_KONTO", idOld, idNew);
        }

        /// <summary>
        /// Runs only when the store holds no accounts at all, inactive ones included.
        /// </summary>
        public  void SeedData()
        {
            if (GetEntities(false).Any())
                return;

            Guid familyDb = GetCurrentFamilyDb();

            CurrencySqlLiteRepository currencyRepository = new CurrencySqlLiteRepository();
            string strCurrency = currencyRepository.GetPrimaryCurrencyCode();

            // Needs the group whose Id is `ConstantValues.idKontoGrupaGotowka` and that is not
            // marked deleted. If none exists, `groupId` stays `Guid.Empty`.
            var rec = Connection.Table<AccountGroupEntity>().FirstOrDefaultAsync(x => x.Id == ConstantValues.idKontoGrupaGotowka && x.ObjectState != ObjectStateEnum.deleted);
            rec.Wait();
            Guid groupId = rec.Result?.Id ?? Guid.Empty;

            // Finds the currency whose Name equals the primary currency code, restricted to the
            // current family and to rows not marked deleted.
            var curr = Connection.Table<CurrencyEntity>().FirstOrDefaultAsync(x => x.Name == strCurrency && x.ObjectState != ObjectStateEnum.deleted && x.FamilyDb == familyDb);
            curr.Wait();
            Guid currencyId = curr.Result?.Id ?? Guid.Empty;

            // If either lookup failed, no account is created.
            if (groupId != Guid.Empty && currencyId != Guid.Empty)
            {
                // `UpdatedBy` is "System", so the base `Fill` sends this record as "SystemUsed"
                // once it has children. Otherwise it goes out as "System". The fixed
                // `Created`/`Updated` timestamps mark it as seed data, not user-made.
                AccountEntity accountRecord = new AccountEntity
                {
                    Id = Guid.NewGuid(),
                    GroupId = groupId,
                    CurrencyId = currencyId,
                    Name = GlobalResource.AccountWallet,
                    Description = GlobalResource.AccountWalletDescription,
                    OrderNumber = 1000,
                    Availability = 1, //nie tylko dla mnie
                    DateOfCreation = DateTime.Now,
                    Active = 1, //aktywne
                    FamilyDb = familyDb,
                    ObjectState = ObjectStateEnum.unsaved,
                    Created = new DateTime(2000, 1, 1),
                    CreatedBy = "System",
                    Updated = new DateTime(2000, 1, 1),
                    UpdatedBy = "System",
                };

                // `AddSync` inserts it with the synchronization flag set, because its
                // `ObjectState` is not `deleted`.
                AddSync(accountRecord);
            }
        }
    }

    /// <summary>
    /// Filter for `GetEntities`. Leaving a nullable Guid null disables that filter.
    /// </summary>
    public class GetAccountsCriteria
    {
        public bool OnlyActive { get; set; }
        public Guid? AccountGroupId { get; set; }
        public Guid? ContractorId { get; set; }
    }
}
