/*
 * Stores account groups in the local SQLite database and converts them to and from the
 * synchronization type AccountGroup. Each public method takes the shared _dbLock and delegates to
 * the generic helpers of SQLiteSynchNamedBaseRepository. Failures are logged through LogManager
 * and rethrown, except in UpdateEntity and for duplicate names in AddEntity. The protected
 * overrides provide per-field mapping in both directions, a child check over accounts in the Konto
 * table, and a rewrite of account group references when a group Id changes.
 */
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Types;
using System;
using System.Linq;
using System.Collections.Generic;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.LANDAVIKDb;
using evsaNor.DataAccess.Exceptions;

namespace evsaNor.Repository.Repositories.AccountGroupRepository
{
    public class AccountGroupSqlLiteRepository : SQLiteSynchNamedBaseRepository<AccountGroup, AccountGroupEntity>, IAccountGroupRepository
    {
        public AccountGroupSqlLiteRepository() : base() { }

        #region IAccountGroupRepository implementation

        public Guid AddEntity(AccountGroupEntity accountGroup)
        {
            try
            {
                // The insert and the read of the Id both happen while _dbLock is held. This
                // serialises the call with every other caller that locks the same object.
                lock (_dbLock)
                {
                    this.AddEntityBase<AccountGroupEntity>(accountGroup);
                    // The returned Id comes from the entity passed in, which already holds the
                    // Guid its constructor assigned unless the caller replaced it.
                    return accountGroup.Id;
                }
            }
            catch (NameAlreadyExistsException e)
            {
                // Duplicate names are rethrown without logging. This catch must stay above the
                // general one, because C# rejects a specific catch that follows a catch of
                // Exception.
                throw e;
            }
            catch (Exception e)
            {
                // The error is logged with class and method names before rethrowing, so the caller
                // still receives the original exception object.
                LogManager.LogError(e, typeof(AccountGroupSqlLiteRepository).Name, nameof(this.AddEntity), String.Empty);
                throw e;
            }
        }

        public void DeleteEntity(Guid idAccountGroup)
        {
            try
            {
                lock (_dbLock)
                {
                    this.DeleteEntiyBase<AccountGroupEntity>(idAccountGroup);
                }
            }
            catch (Exception e)
            {
                LogManager.LogError(e, typeof(AccountGroupSqlLiteRepository).Name, nameof(this.DeleteEntity), String.Empty);
                throw e;
            }
        }

        public List<AccountGroupEntity> GetEntities(bool activeOnly)
        {
            try
            {
                lock (_dbLock)
                {
                    // With activeOnly false every group passes. With true only groups with Active
                    // == 1 pass, so Active values 0, 1 and 2 keep only the 1. Filtering runs in
                    // memory after the whole list is loaded.
                    return this.GetEntityList<AccountGroupEntity>().Where(w => !activeOnly || w.Active == 1).ToList();
                }
            }
            catch (Exception e)
            {
                LogManager.LogError(e, typeof(AccountGroupSqlLiteRepository).Name, nameof(this.GetEntities), String.Empty);
                throw e;
            }
        }

        public AccountGroupEntity GetEntityById(Guid idAccountGroup)
        {
            try
            {
                lock (_dbLock)
                {
                    return this.GetEntityByIdBase<AccountGroupEntity>(idAccountGroup);
                }
            }
            catch (Exception e)
            {
                LogManager.LogError(e, typeof(AccountGroupSqlLiteRepository).Name, nameof(this.GetEntityById), String.Empty);
                throw e;
            }
        }

        public void UpdateEntity(AccountGroupEntity accountGroup)
        {
            try
            {
                lock (_dbLock)
                {
                    this.UpdateEntityBase<AccountGroupEntity>(accountGroup);
                }
            }
            catch (Exception e)
            {
                // Failures here are rethrown without a LogManager entry, unlike the other public
                // methods.
                throw e;
            }
        }

        #endregion

        #region inherited methods - forced
        public override bool CanDeleteEntity(Guid id)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Synchronization

        protected override AccountGroupEntity ToMobileConvert(AccountGroup recSynch)
        {
            // The base conversion fills the shared fields first, and the lines below add the
            // group-specific columns.
            AccountGroupEntity res = base.ToMobileConvert(recSynch);
            // The sync side uses a bool and the mobile side a byte: true becomes 1 and false
            // becomes 0.
            res.Active = (byte)(recSynch.Active ? 1 : 0);
            res.Description = recSynch.Description;
            res.Name = recSynch.Name;
            res.Cash = recSynch.Cash;
            res.Availability = recSynch.Availability;
            res.Credit = recSynch.Credit;
            res.Form = recSynch.Form;
            res.Order = recSynch.Order;
            return res;
        }

        protected override AccountGroup ToSynchConvert(AccountGroupEntity recMobile)
        {
            AccountGroup res = base.ToSynchConvert(recMobile);
            // Any nonzero byte counts as active, so a stored 2 maps to true and comes back as 1
            // through ToMobileConvert.
            res.Active = (recMobile.Active > 0);
            res.Description = recMobile.Description;
            res.Name = recMobile.Name;
            res.Cash = recMobile.Cash;
            res.Availability = recMobile.Availability;
            res.Credit = recMobile.Credit;
            res.Form = recMobile.Form;
            res.Order = recMobile.Order;
            return res;
        }
        public override bool HasChildren(Guid idParent, bool bAny = false)
        {
            // Loads every account whose GroupId equals idParent, and Wait blocks until the query
            // ends.
            var accountsTask = Connection.Table<AccountEntity>().Where(x => x.GroupId == idParent).ToListAsync();
            accountsTask.Wait();
            List<AccountEntity> accounts = accountsTask.Result;

            // No accounts means no children, so the nested check below is skipped.
            bool bRes = accounts.Count > 0;
            // Inside Any, && binds tighter than ||. With bAny false, an account counts if
            // UpdatedBy is not "System" or if it has children of its own. With bAny true, only
            // AccountSqlLiteRepository.HasChildren(x.Id, false) decides. Example: a single account
            // updated by "System" with no children gives false either way, while one updated by
            // another user gives true only when bAny is false. The nested repository is disposed
            // once Any returns.
            if (bRes)
            {
                // all child records have to be "interchangeable"
                using (AccountRepository.AccountSqlLiteRepository accountRepository = new AccountRepository.AccountSqlLiteRepository())
                    bRes = accounts.Any(x => (!bAny && (x.UpdatedBy != "System") || accountRepository.HasChildren(x.Id, false)));
            }
            return bRes;
        }
        protected override void UpdateChildren(Guid idOld, Guid idNew)
        {
            // Passes the Konto table and its KNT_ID_GRUPA column, so account rows that reference
            // idOld are pointed at idNew.
            UpdateChildrenTable("Konto", "KNT_ID_GRUPA", idOld, idNew);
        }
        #endregion
    }
}
