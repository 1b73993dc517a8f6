/*
 * Stores currencies in SQLite through the synced, named base repository, converting between
 * `CurrencyDb` and `CurrencyEntity`. The primary currency code comes from a lazily created
 * parameter repository. Lookups by code match `Name` within the current family database and skip
 * records whose state is deleted. Before removal or merging, `HasChildren` checks accounts and
 * projects, and `UpdateChildren` repoints the same two tables.
 */
using evsaNor.DataAccess.Exceptions;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Repository.Types;
using evsaNor.Sync.Types.LANDAVIKDb;
using System;
using System.Collections.Generic;
using System.Linq;


namespace evsaNor.Repository.Repositories.CurrencyRepository
{
    public class CurrencySqlLiteRepository : SQLiteSynchNamedBaseRepository<CurrencyDb,CurrencyEntity>, ICurrencyRepository
    {

        #region Proerties

        /// <summary>
        /// Created on first access through `ParamRepository` and reused afterwards by this
        /// repository instance.
        /// </summary>
        private ParamSqlLiteRepository paramRepository;

        protected ParamSqlLiteRepository ParamRepository
        {
            get
            {
                if (paramRepository == null)
                {
                    paramRepository = new ParamSqlLiteRepository();
                }
                return paramRepository;
            }
        }


        #endregion

        #region Ctor

        public CurrencySqlLiteRepository() : base()
        {

        }

        #endregion

        #region ICurrencyBaseRepository Implementation



        /// <summary>
        /// Returns the `Id` read from the passed entity after the base add. Name conflicts are
        /// rethrown unlogged, and other errors are logged first.
        /// </summary>
        public Guid AddEntity(CurrencyEntity currency)
        {
            try
            {
                lock (_dbLock)
                {


                    // Generica metoda dodajaca
                    AddEntityBase<CurrencyEntity>(currency);

                    return currency.Id;
                }
            }
            catch(NameAlreadyExistsException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "CurrencySqlLiteRepository", "AddEntity", "");
                throw ex;
            }
        }

        public void DeleteEntity(Guid idCurrency)
        {
            try
            {
                // Generica metoda usuwajaca
                DeleteEntiyBase<CurrencyEntity>(idCurrency);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "CurrencySqlLiteRepository", "DeleteEntity", "");
                throw ex;
            }
        }

        public List<CurrencyEntity> GetEntities(bool activeOnly)
        {
            try
            {
                return GetEntityList<CurrencyEntity>();
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "CurrencySqlLiteRepository", "GetEntityies", "");
                throw ex;
            }

        }

        /// <summary>
        /// Unlike `AddEntity`, this read does not take `_dbLock`.
        /// </summary>
        public CurrencyEntity GetEntityById(Guid idCurrency)
        {
            try
            {
                return GetEntityByIdBase<CurrencyEntity>(idCurrency);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "CurrencySqlLiteRepository", "GetEntityById", "");
                throw ex;
            }
        }

        /// <summary>
        /// Failures are rethrown without being logged.
        /// </summary>
        public void UpdateEntity(CurrencyEntity currency)
        {
            try
            {
                // Generica metoda update
                UpdateEntityBase<CurrencyEntity>(currency);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Resolves the code with `GetPrimaryCurrencyCode` and returns the first matching currency.
        /// It throws when there is no match, whereas `GetCurrencyByCode` returns null. Example: an
        /// empty parameter gives "USD", and if the family database has no "USD" row, this method
        /// throws.
        /// </summary>
        public CurrencyEntity GetPrimaryCurrencyEntity()
        {
            string currencyCode = GetPrimaryCurrencyCode();

            // The family database id is read once, before the query runs.
            Guid fdb = GetCurrentFamilyDb();
            CurrencyEntity currencyEntity =  Connection.Table<CurrencyEntity>().FirstOrDefaultAsync(x => x.Name == currencyCode && x.ObjectState != ObjectStateEnum.deleted && x.FamilyDb == fdb).Result;
            if (currencyEntity == null)
            {
                throw new Exception("Failure get Primary Currency");
            }

            return currencyEntity;
        }

        /// <summary>
        /// Falls back to "USD" when the primary-currency parameter is null or empty.
        /// </summary>
        public string GetPrimaryCurrencyCode()
        {
            string currencyCode = ParamRepository.GetParamString(eParam.ePrimaryCurrency);
            if (String.IsNullOrEmpty(currencyCode))
                currencyCode = "USD";
            
            return currencyCode;
        }

        /// <summary>
        /// Returns null without querying when `code` is null or empty, and also returns null when
        /// no currency matches.
        /// </summary>
        public CurrencyEntity GetCurrencyByCode(string code)
        {
            CurrencyEntity currencyEntity = null;
            if (!String.IsNullOrEmpty(code))
            {
                Guid fdb = GetCurrentFamilyDb();
                currencyEntity = Connection.Table<CurrencyEntity>().FirstOrDefaultAsync(x => x.Name == code && x.ObjectState != ObjectStateEnum.deleted && x.FamilyDb == fdb).Result;
            }
            return currencyEntity;
        }

        /// <summary>
        /// The base fills the common fields. `RateOfExchange` and `DateROE` map to `ExchangeRate`
        /// and `ExchangeRateDate`.
        /// </summary>
        protected override CurrencyEntity ToMobileConvert(CurrencyDb recSynch)
        {
            var newEntity = base.ToMobileConvert(recSynch);
            newEntity.NameLong = recSynch.NameLong;
            newEntity.Name = recSynch.Name;
            newEntity.ExchangeRate = recSynch.RateOfExchange;
            newEntity.ExchangeRateDate= recSynch.DateROE;
            newEntity.LangId = recSynch.LangId;
            newEntity.Order = recSynch.Order;
            return newEntity;
        }

        /// <summary>
        /// Reverse mapping of `ToMobileConvert`, field for field.
        /// </summary>
        protected override CurrencyDb ToSynchConvert(CurrencyEntity recMobile)
        {
            CurrencyDb currencySynch = base.ToSynchConvert(recMobile);
            currencySynch.NameLong = recMobile.NameLong;
            currencySynch.Name = recMobile.Name;
            currencySynch.RateOfExchange = recMobile.ExchangeRate;
            currencySynch.DateROE = recMobile.ExchangeRateDate;
            currencySynch.LangId = recMobile.LangId;
            currencySynch.Order = recMobile.Order;
            return currencySynch;
        }

        #endregion

        /// <summary>
        /// Uses the same account rule as contractors. When `bAny` is false, an account not updated
        /// by "System" counts; otherwise an account counts only if it has children of its own. If
        /// no account counts, projects using the currency are checked next. Transactions are not
        /// examined here.
        /// </summary>
        public override bool HasChildren(Guid idParent, bool bAny = false)
        {
            List<AccountEntity> accountChildren = Connection.Table<AccountEntity>().Where(x => x.CurrencyId == idParent).ToListAsync().Result;
            bool result = accountChildren.Count > 0;

            if (result)
            {
                using (AccountRepository.AccountSqlLiteRepository accountRepository = new AccountRepository.AccountSqlLiteRepository())
                {
                    result = accountChildren.Any(x => (!bAny && x.UpdatedBy != "System") || accountRepository.HasChildren(x.Id));
                }
            }

            if (!result)
            {
                result = Connection.Table<ProjectEntity>().CountAsync(x => x.CurrencyId == idParent).Result > 0;
            }
            return result;
        }
        /// <summary>
        /// Rewrites the currency foreign key columns in the two listed tables from `idOld` to
        /// `idNew`.
        /// </summary>
        protected override void UpdateChildren(Guid idOld, Guid idNew)
        {
            UpdateChildrenTable("Konto", "KNT_ID_WALUTA", idOld, idNew);
            UpdateChildrenTable("Projekt", "PR_ID_WALUTA", idOld, idNew);
        }
    }
}
