/*
 * Stores goal payments in the local SQLite database and maps them to and from the sync GoalPayment
 * record. The public methods wrap base helpers in Task.Run. Add and both reads hold _dbLock.
 * Failures are rethrown, and all except those in UpdateEntity are logged first. The conversions
 * handle references differently from the plain fields: the goal and the account are held as Guid
 * keys locally, but as foreign-key info objects in the sync record. Both are resolved against the
 * current family database.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.LANDAVIKDb;
using evsaNor.Repository.Types;
using System.Linq.Expressions;

namespace evsaNor.Repository.Repositories.GoalRepository
{
    public class GoalPaymentSqlLiteRepository : SQLiteSynchBaseRepository<GoalPayment, GoalPaymentEntity>
    {
        public GoalPaymentSqlLiteRepository() : base()
        {
        }
        /// <summary>
        /// Hands the payment to AddEntityBase under _dbLock and returns the entity's Id once the
        /// add has finished.
        /// </summary>
        public Task<Guid> AddEntity(GoalPaymentEntity goalPayment)
        {
            return Task.Run(() =>
            {
                try
                {
                    lock (_dbLock)
                    {
                        base.AddEntityBase(goalPayment, false);
                        return goalPayment.Id;
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "GoalPaymentSqlLiteRepository", "AddEntity");
                    throw ex;
                }
            });
        }
        public Task DeleteEntity(Guid idGoalPayment)
        {
            return Task.Run(() =>
            {
                try
                {
                    base.DeleteEntiyBase<GoalPaymentEntity>(idGoalPayment, false);
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "GoalPaymentSqlLiteRepository", "DeleteEntity");
                    throw ex;
                }
            });
        }
        /// <summary>
        /// Returns every goal payment that the base helper lists, with no filtering by goal or
        /// account.
        /// </summary>
        public Task<List<GoalPaymentEntity>> GetEntities()
        {
            return Task.Run<List<GoalPaymentEntity>>(() =>
            {
                try
                {
                    lock (_dbLock)
                    {
                        return base.GetEntityList<GoalPaymentEntity>();
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "GoalPaymentSqlLiteRepository", "GetEntities");
                    throw ex;
                }
            });
        }
        public Task<GoalPaymentEntity> GetEntityById(Guid idGoalPayment)
        {
            return Task.Run<GoalPaymentEntity>(() =>
            {
                try
                {
                    lock (_dbLock)
                    {
                        return base.GetEntityByIdBase<GoalPaymentEntity>(idGoalPayment, false);
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "GoalPaymentSqlLiteRepository", "GetEntityById");
                    throw ex;
                }
            });
        }
        /// <summary>
        /// Unlike the other methods in this class, this one rethrows an exception without logging
        /// it.
        /// </summary>
        public Task UpdateEntity(GoalPaymentEntity goalPayment)
        {
            return Task.Run(() =>
            {
                try
                {
                    base.UpdateEntityBase(goalPayment, false);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            });
        }
        /// <summary>
        /// Reads the current family database id once and passes it to both foreign-key lookups, so
        /// the goal key and the account key are resolved against the same database.
        /// </summary>
        protected override GoalPaymentEntity ToMobileConvert(GoalPayment recSynch)
        {
            var currFamilDbId = GetCurrentFamilyDb();
            var recMobile = base.ToMobileConvert(recSynch);
            // Each reference is turned from foreign-key info into a local Guid. The record's
            // RecordDeleted flag is passed to the lookup together with the family database id.
            recMobile.GoalId = recSynch.GoalInfo.GetForeignKeyId<GoalEntity>(currFamilDbId, recSynch.RecordDeleted);
            recMobile.AccountId = recSynch.AccountInfo.GetForeignKeyId<AccountEntity>(currFamilDbId, recSynch.RecordDeleted);
            recMobile.Date = recSynch.Date;
            recMobile.Amount = recSynch.Amount;
            recMobile.Comments = recSynch.Comments;
            return recMobile;
        }

        /// <summary>
        /// Reverses ToMobileConvert. The local GoalId and AccountId become foreign-key info for the
        /// current family database, and Date, Amount and Comments are copied unchanged.
        /// </summary>
        protected override GoalPayment ToSynchConvert(GoalPaymentEntity recMobile)
        {
            var currFamilDbId = GetCurrentFamilyDb();
            var recSynch = base.ToSynchConvert(recMobile);
            recSynch.GoalInfo = recMobile.GoalId.GetForeignKeyInfo<GoalEntity>(currFamilDbId);
            recSynch.AccountInfo = recMobile.AccountId.GetForeignKeyInfo<AccountEntity>(currFamilDbId);
            recSynch.Date = recMobile.Date;
            recSynch.Amount = recMobile.Amount;
            recSynch.Comments = recMobile.Comments;
            return recSynch;
        }
    }
}
