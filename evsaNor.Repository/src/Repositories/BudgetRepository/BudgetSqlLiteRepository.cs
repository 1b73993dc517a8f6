/*
 * Stores budget headers, which carry a Year and Month, through the same Task.Run wrapper used for
 * budget lines, and maps them between the sync record Budget and the local BudgetEntity.
 * HasChildren links the two tables by counting BudgetElemEntity rows whose BudgetId matches, so a
 * budget that still has lines reports children. Add, read and update hold
 * SQLiteBaseRepository._dbLock around the base-class call. Errors are logged and rethrown except
 * in UpdateEntity.
 */
namespace evsaNor.Repository.Repositories.BudgetRepository
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using evsaNor.Repository.Entities;
    using evsaNor.Repository.Repositories.Base;
    using evsaNor.Sync.Types.LANDAVIKDb;

    /// <summary>
    /// Adds no fields beyond Year and Month to the base mapping, plus a HasChildren override tied
    /// to budget lines.
    /// </summary>
    public class BudgetSqlLiteRepository : SQLiteSynchBaseRepository<Budget, BudgetEntity>
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the BudgetSqlLiteRepository class.
        /// </summary>
        public BudgetSqlLiteRepository() : base()
        {
        }

        #endregion

        #region Public Methods

        public Task<Guid> AddEntity(BudgetEntity budget)
        {
            return Task.Run(
                () =>
                    {
                        try
                        {
                            lock (SQLiteBaseRepository._dbLock)
                            {
                                this.AddEntityBase(budget);
                                // The Id is taken from the entity after AddEntityBase, still under
                                // the lock.
                                return budget.Id;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogError(ex, "BudgetSqlLiteRepository", "AddEntity", "");
                            throw ex;
                        }
                    });
        }

        public Task DeleteEntity(Guid idBudget)
        {
            return Task.Run(
                () =>
                {
                    try
                    {
                        // Deletes by id through the base class; any failure is logged with the
                        // class and method names and rethrown to the awaiting caller.
                        this.DeleteEntiyBase(idBudget);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogError(ex, "BudgetSqlLiteRepository", "DeleteEntity", "");
                        throw ex;
                    }
                });
        }

        public Task<List<BudgetEntity>> GetEntities()
        {
            return Task.Run(
                () =>
                    {
                        try
                        {
                            lock (SQLiteBaseRepository._dbLock)
                            {
                                // Returns all stored budgets, unfiltered.
                                return this.GetEntityList<BudgetEntity>();
                            }
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogError(ex, "BudgetSqlLiteRepository", "GetEntities", "");
                            throw ex;
                        }
                    });
        }

        public Task<BudgetEntity> GetEntityById(Guid idBudget)
        {
            return Task.Run(
                () =>
                    {
                        try
                        {
                            lock (SQLiteBaseRepository._dbLock)
                            {
                                // The result for an unknown id is whatever GetEntityByIdBase
                                // returns.
                                return this.GetEntityByIdBase<BudgetEntity>(idBudget);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogError(ex, "BudgetSqlLiteRepository", "GetEntityById", "");
                            throw ex;
                        }
                    });
        }

        /// <summary>
        /// Failures are rethrown without being logged, and the update runs under _dbLock.
        /// </summary>
        public Task UpdateEntity(BudgetEntity budget)
        {
            return Task.Run(
                () =>
                    {
                        try
                        {
                            lock (SQLiteBaseRepository._dbLock)
                            {
                                this.UpdateEntityBase(budget);
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    });
        }

        #endregion

        #region Methods

        protected override BudgetEntity ToMobileConvert(Budget recSynch)
        {
            // Beyond what the base conversion sets, only Year and Month are copied from the sync
            // record.
            var ret = base.ToMobileConvert(recSynch);
            ret.Year = recSynch.Year;
            ret.Month = recSynch.Month;
            return ret;
        }

        protected override Budget ToSynchConvert(BudgetEntity recMobile)
        {
            // Mirror of ToMobileConvert: Year and Month go back onto the sync record unchanged.
            var ret = base.ToSynchConvert(recMobile);
            ret.Year = recMobile.Year;
            ret.Month = recMobile.Month;
            return ret;
        }

        /// <summary>
        /// The result depends only on budget lines; no other table is consulted.
        /// </summary>
        public override bool HasChildren(Guid idParent, bool bAny = false)
        {
            // Counts the budget lines (BudgetElemEntity rows) whose BudgetId is this budget. Any
            // count above zero means the budget has children.
            var budgetLineCountTask = this.Connection.Table<BudgetElemEntity>().CountAsync(x => x.BudgetId == idParent);
            // Wait blocks the calling thread until the count finishes, so the override can return
            // a plain bool. For example, a budget with two lines gives a count of 2 and true; one
            // with none gives 0 and false.
            budgetLineCountTask.Wait();
            return budgetLineCountTask.Result > 0;
        }

        #endregion
    }
}
