/*
 * SQLite repository for wealth records, built on the named sync base repository. The public
 * methods wrap base helpers; most of them log unexpected failures through LogManager and then
 * rethrow. The conversion overrides map the name, description, value and active flag between the
 * sync type Wealth and WealthEntity. References from transactions decide deletability and are
 * rewritten when a wealth record's id is replaced.
 */
using evsaNor.DataAccess.Exceptions;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.LogRepositories;
using evsaNor.Repository.Repositories.TransactionsRepository;
using evsaNor.Sync.Types.LANDAVIKDb;
using System;
using System.Collections.Generic;
using System.Linq;

namespace evsaNor.Repository.Repositories.WealthRepository
{
    public class WealthSqlLiteRepository : SQLiteSynchNamedBaseRepository<Wealth, WealthEntity>, IWealthRepository
    {
        //######################################################################
        /// <summary>
        /// konstruktor
        /// </summary>
        public WealthSqlLiteRepository() { }
    
    
        //######################################################################
        #region IWealthRepository

        /// <summary>
        /// dodanie nowego majątku
        /// </summary>
        /// <param name="wealth">dane majątek</param>
        public Guid AddEntity(WealthEntity wealth)
        {
            try
            {
                // Add and get-by-id hold _dbLock; delete, list and update here do not take it.
                lock (_dbLock)
                {
                    AddEntityBase<WealthEntity>(wealth);

                    return wealth.Id;
                }
            }
            catch (NameAlreadyExistsException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                LogManager.LogError(ex, "WealthSqlLiteRepository", "AddEntity");
                throw ex;
            }
        }

        /// <summary>
        /// usuwa majątek o podanym id
        /// </summary>
        /// <param name="idWealth">id majątek do usunięcia</param>
        public void DeleteEntity(Guid idWealth)
        {
            try
            {
                DeleteEntiyBase<WealthEntity>(idWealth);
            }
            catch (System.Exception ex)
            {
                LogManager.LogError(ex, "WealthSqlLiteRepository", "DeleteEntity");
                throw ex;
            }
        }

        /// <summary>
        /// pobranie listy majątków
        /// </summary>
        /// <returns>lista majątków</returns>
        public List<WealthEntity> GetEntities(bool activeOnly = true)
        {
            try
            {
                    // With activeOnly true, only records with Active == 1 are kept; with false,
                    // all are returned.
                    return GetEntityList<WealthEntity>()
                                    .Where(w => (!activeOnly || w.Active == 1)).ToList();                    
            }
            catch (System.Exception ex)
            {
                LogManager.LogError(ex, "WealthSqlLiteRepository", "GetEntities");
                throw ex;
            }
        }

        /// <summary>
        /// pobranie majątku o podanym id
        /// </summary>
        /// <param name="idWealth"></param>
        /// <returns></returns>
        public WealthEntity GetEntityById(Guid idWealth)
        {
            try
            {
                lock (_dbLock)
                {
                    return GetEntityByIdBase<WealthEntity>(idWealth);
                }
            }
            catch (System.Exception ex)
            {
                LogManager.LogError(ex, "WealthSqlLiteRepository", "GetEntityById");
                throw ex;
            }
        }

        /// <summary>
        /// aktualizacja danych majątku
        /// </summary>
        /// <param name="wealth">nowe dane majątku</param>
        public void UpdateEntity(WealthEntity wealth)
        {
            try
            {
                // Update failures are rethrown without being logged.
                UpdateEntityBase<WealthEntity>(wealth);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
        public override bool CanDeleteEntity(Guid id)
        {
            try
            {
                //pobierz transakcje dla tego majątku
                var rep = new TransactionsSqlLiteRepository();
                // Deletion is allowed only when no transaction is found whose WealthId matches
                // this id.
                var tran = rep.GetTransactions(new GetTransactionsCriteria() { WealthId = id });

                return !tran.Any();
            }
            catch (Exception e)
            {
                LogManager.LogError(e, "ProjectSqlLiteRepository", "CanDeleteEntity");
                throw e;
            }
        }

        #endregion


        #region IBaseModuleRepository
        protected override WealthEntity ToMobileConvert(Wealth recSynch)
        {
            WealthEntity ret = base.ToMobileConvert(recSynch);

            ret.Name = recSynch.Name;
            ret.Description = recSynch.Description;
            ret.Value = recSynch.Value;
            // Stored locally as a byte: true becomes 1 and false becomes 0.
            ret.Active = recSynch.Active ? (byte)1 : (byte)0;

            return ret;
        }

        protected override Wealth ToSynchConvert(WealthEntity recMobile)
        {
            Wealth ret = base.ToSynchConvert(recMobile);

            ret.Name = recMobile.Name;
            ret.Description = recMobile.Description;
            ret.Value = recMobile.Value;
            // Any nonzero byte counts as active.
            ret.Active = recMobile.Active > 0;

            return ret;
        }
        /// <summary>
        /// Counts transactions whose IdWealth matches, blocking on CountAsync with Wait.
        /// </summary>
        public override bool HasChildren(Guid idParent, bool bAny = false)
        {
            //sprawdź wykorzystanie w transakcjach
            var transactionCountTask = Connection.Table<TransactionEntity>().CountAsync(x => x.IdWealth == idParent);
            transactionCountTask.Wait();

            return transactionCountTask.Result > 0;
        }
        protected override void UpdateChildren(Guid idOld, Guid idNew)
        {
            // Rewrites the TR_ID_MAJATEK column of Transakcja from idOld to idNew so that
            // transactions follow the wealth record's new id.
            UpdateChildrenTable("Transakcja", "TR_ID_MAJATEK", idOld, idNew);
        }
        #endregion
    }
}
