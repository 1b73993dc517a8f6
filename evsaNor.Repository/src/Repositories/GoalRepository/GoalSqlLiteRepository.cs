/*
 * Stores savings goals in the local SQLite database and maps them to and from the sync Goal
 * record, on top of a base repository for named synced records. The public methods are Task-based
 * and run the base helpers on the thread pool. The synchronous ICRUDRepository members are
 * implemented explicitly and throw NotSupportedException, so callers must use the async ones. A
 * goal counts as having children while budget elements or goal payments point at it.
 * UpdateChildren moves child-table references from an old goal Id to a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.LANDAVIKDb;
using evsaNor.Repository.Types;
using System.Linq.Expressions;
using evsaNor.DataAccess.Exceptions;

namespace evsaNor.Repository.Repositories.GoalRepository
{
    public class GoalSqlLiteRepository : SQLiteSynchNamedBaseRepository<Goal, GoalEntity>, IGoalRepository
    {
        public GoalSqlLiteRepository() : base()
        {
        }

        public Task<Guid> AddEntity(GoalEntity goal)
        {
            return Task.Run(() =>
            {
                try
                {
                    lock (_dbLock)
                    {
                        AddEntityBase(goal, false);
                        return goal.Id;
                    }
                }
                catch (NameAlreadyExistsException ex)
                {
                    throw ex;
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "GoalSqlLiteRepository", "AddEntity");
                    throw ex;
                }
            });
        }

        public Task DeleteEntity(Guid idGoal)
        {
            return Task.Run(() =>
            {
                try
                {
                    base.DeleteEntiyBase<GoalEntity>(idGoal, false);
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "GoalSqlLiteRepository", "DeleteEntity");
                    throw ex;
                }
            });
        }

        public Task<List<GoalEntity>> GetEntities(bool activeOnly = true)
        {
            return Task.Run(() =>
            {
                try
                {
                    lock (_dbLock)
                    {
                        // Active is stored as a byte. With activeOnly set, only goals whose value
                        // is exactly 1 pass; with activeOnly false, every goal is returned.
                        return GetEntityList<GoalEntity>().Where(w => !activeOnly || w.Active == 1).ToList();
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "GoalSqlLiteRepository", "GetEntities");
                    throw ex;
                }
            });
        }

        public Task<GoalEntity> GetEntityById(Guid idGoal)
        {
            return Task.Run(() =>
            {
                try
                {
                    lock (_dbLock)
                    {
                        return GetEntityByIdBase<GoalEntity>(idGoal, false);
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "GoalSqlLiteRepository", "GetEntityById");
                    throw ex;
                }
            });
        }

        public Task UpdateEntity(GoalEntity goal)
        {
            return Task.Run(() =>
            {
                try
                {
                    UpdateEntityBase<GoalEntity>(goal, false);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            });
        }

        protected override GoalEntity ToMobileConvert(Goal recSynch)
        {
            var recMobile = base.ToMobileConvert(recSynch);
            recMobile.Name = recSynch.Name;
            recMobile.DateStart = recSynch.DateStart;
            recMobile.Date = recSynch.Date;
            recMobile.Amount = recSynch.Amount;
            recMobile.AmountMonth = recSynch.AmountMonth;
            recMobile.Description = recSynch.Description;
            // The sync flag becomes 1 or 0 here, which matches the Active == 1 filter in
            // GetEntities.
            recMobile.Active = recSynch.Active ? (byte)1 : (byte)0;
            return recMobile;
        }

        protected override Goal ToSynchConvert(GoalEntity recMobile)
        {
            var recSynch = base.ToSynchConvert(recMobile);
            recSynch.Name = recMobile.Name;
            recSynch.DateStart = recMobile.DateStart;
            recSynch.Date = recMobile.Date;
            recSynch.Amount = recMobile.Amount;
            recSynch.AmountMonth = recMobile.AmountMonth;
            recSynch.Description = recMobile.Description;
            // Any non-zero byte reads as active; for example, 1 gives true and 0 gives false.
            recSynch.Active = recMobile.Active > 0;
            return recSynch;
        }

        /// <summary>
        /// Counts the budget elements that reference the goal first, and queries goal payments only
        /// when that count is zero. This saves one blocking query whenever budget elements exist.
        /// Both counts run synchronously by waiting on the async calls.
        /// </summary>
        public override bool HasChildren(Guid idParent, bool bAny = false)
        {
            var budgetElemCountTask = this.Connection.Table<BudgetElemEntity>().CountAsync(x => x.GoalId == idParent);
            budgetElemCountTask.Wait();
            bool hasChildren = (budgetElemCountTask.Result > 0);

            if (!(hasChildren))
            {
                var paymentCountTask = this.Connection.Table<GoalPaymentEntity>().CountAsync(x => x.GoalId == idParent);
                paymentCountTask.Wait();
                hasChildren = (paymentCountTask.Result > 0);
            }
            return (hasChildren);
        }

        /// <summary>
        /// Rewrites the given foreign-key column in each named child table from idOld to idNew. The
        /// table and column names are literal strings, so they must match the database schema
        /// exactly.
        /// </summary>
        protected override void UpdateChildren(Guid idOld, Guid idNew)
        {
            base.UpdateChildrenTable("BudgetElem", "BDE_ID_CEL", idOld, idNew);
            base.UpdateChildrenTable("CelWplata", "CWP_ID_CEL", idOld, idNew);
        }



        /// <summary>
        /// All of the explicit synchronous interface members throw NotSupportedException; only the
        /// Task-based methods above can be used.
        /// </summary>
        List<GoalEntity> ICRUDRepository<GoalEntity>.GetEntities(bool activeOnly)
        {
            throw new NotSupportedException();
        }

        GoalEntity ICRUDRepository<GoalEntity>.GetEntityById(Guid id)
        {
            throw new NotSupportedException();
        }

        Guid ICRUDRepository<GoalEntity>.AddEntity(GoalEntity entity)
        {
            throw new NotSupportedException();
        }

        void ICRUDRepository<GoalEntity>.UpdateEntity(GoalEntity entity)
        {
            throw new NotSupportedException();
        }

        void ICRUDRepository<GoalEntity>.DeleteEntity(Guid idEntity)
        {
            throw new NotSupportedException();
        }
    }
}
