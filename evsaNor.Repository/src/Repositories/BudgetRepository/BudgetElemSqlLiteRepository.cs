/*
 * Runs create, read, update and delete operations on budget-line records. Each runs inside
 * Task.Run so callers await it instead of blocking. Each also holds the shared static
 * SQLiteBaseRepository._dbLock around the base-class database call, so work from other
 * repositories using that lock cannot interleave with it. The two protected overrides map between
 * the sync record LANDAVIKDb.BudgetElem and the local BudgetElemEntity, copying plain fields and
 * translating category, subcategory and goal references through the current family database.
 * Failures are logged and rethrown, except in UpdateEntity, which rethrows without logging.
 */
namespace evsaNor.Repository.Repositories.BudgetRepository
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using evsaNor.Repository.Entities;
    using evsaNor.Repository.Repositories.Base;

    /// <summary>
    /// Only the conversion overrides below are specific to budget lines; storage itself is done by
    /// the base-class methods.
    /// </summary>
    public class BudgetElemSqlLiteRepository : SQLiteSynchBaseRepository<Sync.Types.LANDAVIKDb.BudgetElem, BudgetElemEntity>
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the BudgetElemSqlLiteRepository class.
        /// </summary>
        public BudgetElemSqlLiteRepository() : base()
        {
        }

        #endregion

        #region Public Methods

        public Task<Guid> AddEntity(BudgetElemEntity budgetElem)
        {
            return Task.Run(
                () =>
                    {
                        try
                        {
                            lock (SQLiteBaseRepository._dbLock)
                            {
                                // The Id is read after AddEntityBase has run and while the lock is
                                // still held, so the caller receives the value the entity carries
                                // once the insert is done.
                                this.AddEntityBase(budgetElem);
                                return budgetElem.Id;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Because this runs inside Task.Run, the rethrown exception reaches
                            // the caller when the returned task is awaited, after it has been
                            // logged.
                            LogManager.LogError(ex, "BudgetElemSqlLiteRepository", "AddEntity", "");
                            throw ex;
                        }
                    });
        }

        /// <summary>
        /// Deleting a budget line removes only that row, and it runs under _dbLock.
        /// </summary>
        public Task DeleteEntity(Guid idBudgetElem)
        {
            return Task.Run(
                () =>
                {
                    try
                    {
                        lock (SQLiteBaseRepository._dbLock)
                        {
                            this.DeleteEntiyBase(idBudgetElem);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogError(ex, "BudgetElemSqlLiteRepository", "DeleteEntity", "");
                        throw ex;
                    }
                });
        }

        public Task<List<BudgetElemEntity>> GetEntities()
        {
            return Task.Run(
                () =>
                    {
                        try
                        {
                            lock (SQLiteBaseRepository._dbLock)
                            {
                                // Returns every stored budget line with no filtering; narrowing by
                                // budget or category is left to the caller.
                                return this.GetEntityList<BudgetElemEntity>();
                            }
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogError(ex, "BudgetElemSqlLiteRepository", "GetEntities", "");
                            throw ex;
                        }
                    });
        }

        public Task<BudgetElemEntity> GetEntityById(Guid idBudgetElem)
        {
            return Task.Run(
                () =>
                    {
                        try
                        {
                            lock (SQLiteBaseRepository._dbLock)
                            {
                                // What comes back when no row has this id is decided by
                                // GetEntityByIdBase.
                                return this.GetEntityByIdBase<BudgetElemEntity>(idBudgetElem);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogError(ex, "BudgetElemSqlLiteRepository", "GetEntityById", "");
                            throw ex;
                        }
                    });
        }

        public Task UpdateEntity(BudgetElemEntity budgetElem)
        {
            return Task.Run(
                () =>
                    {
                        try
                        {
                            lock (SQLiteBaseRepository._dbLock)
                            {
                                this.UpdateEntityBase(budgetElem);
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

        protected override BudgetElemEntity ToMobileConvert(Sync.Types.LANDAVIKDb.BudgetElem recSynch)
        {
            // Fetched once and reused for all three reference lookups below.
            var curFamilyDb = GetCurrentFamilyDb();
            var ret = base.ToMobileConvert(recSynch);
            ret.BudgetId = recSynch.BudgetId;
            ret.Type = recSynch.Type;
            // A missing CategoryInfo leaves CategoryId null through the null-conditional operator.
            // Category and subcategory resolve through the grouped lookup and the goal through the
            // plain one, with RecordDeleted passed to each.
            ret.CategoryId = recSynch.CategoryInfo?.GetGroupedForeignKeyId<CategoryEntity>(curFamilyDb, recSynch.RecordDeleted);
            ret.SubCategoryId = recSynch.SubCategoryInfo?.GetGroupedForeignKeyId<SubCategoryEntity>(curFamilyDb, recSynch.RecordDeleted);
            ret.GoalId = recSynch.GoalInfo?.GetForeignKeyId<GoalEntity>( curFamilyDb, recSynch.RecordDeleted);
            ret.Limit = recSynch.Limit;
            return ret;
        }

        protected override Sync.Types.LANDAVIKDb.BudgetElem ToSynchConvert(BudgetElemEntity recMobile)
        {
            var curFamilyDb = GetCurrentFamilyDb();
            var ret = base.ToSynchConvert(recMobile);
            ret.BudgetId = recMobile.BudgetId;
            ret.Type = recMobile.Type;
            // Reverse of ToMobileConvert: each local id becomes foreign-key info for the sync
            // record, and a null id gives null info.
            ret.CategoryInfo = recMobile.CategoryId?.GetForeignKeyInfo<CategoryEntity>(curFamilyDb);
            ret.SubCategoryInfo = recMobile.SubCategoryId?.GetForeignKeyInfo<SubCategoryEntity>(curFamilyDb);
            ret.GoalInfo = recMobile.GoalId?.GetForeignKeyInfo<GoalEntity>(curFamilyDb);
            ret.Limit = recMobile.Limit;
            return ret;
        }

        #endregion
    }
}
