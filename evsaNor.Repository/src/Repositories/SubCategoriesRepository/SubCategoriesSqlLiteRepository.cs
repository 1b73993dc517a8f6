/*
 * Manages subcategory records in SQLite and maps them to and from the SubCategory sync type, where
 * the link to the parent category travels as ParentGroup. Queries load the subcategories and
 * filter them in memory by activity flag and category. The deletion and child checks look at
 * transactions, contractors and, for HasChildren, budget elements, creating transaction and
 * contractor repositories as needed. An id change is carried into those three tables. Errors other
 * than name conflicts are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evsaNor.DataAccess.Exceptions;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.ContractorsRepository;
using evsaNor.Repository.Repositories.TransactionsRepository;
using evsaNor.Sync.Types.LANDAVIKDb;

namespace evsaNor.Repository.Repositories.SubCategoriesRepository
{
    /// <summary>
    /// With OnlyActive false, inactive rows are kept. A null CategoryId matches any category.
    /// </summary>
    public class GetSubCategoryCriteria
    {
        public bool OnlyActive { get; set; }
        public Guid? CategoryId { get; set; }
    }

    public class SubCategoriesSqlLiteRepository : SQLiteSynchGroupedNamedBaseRepository<SubCategory, SubCategoryEntity>, ISubCategoriesRepository
    {


        public SubCategoriesSqlLiteRepository()
            : base()
        { }



        public Guid AddEntity(SubCategoryEntity subCategory)
        {
            try
            {
                // The static shared lock serialises the insert with other code that takes
                // SQLiteBaseRepository._dbLock.
                lock (SQLiteBaseRepository._dbLock)
                {
                    this.AddEntityBase<SubCategoryEntity>(subCategory);
                    return subCategory.Id;
                }
            }
            catch (NameAlreadyExistsException ex)
            {
                // Name conflicts are rethrown without logging.
                throw ex;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "SubCategoriesSqlLiteRepository", "AddEntity", "");
                throw ex;
            }
        }

        public void DeleteEntity(Guid idSubCategory)
        {
            try
            {
                this.DeleteEntiyBase<SubCategoryEntity>(idSubCategory);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "SubCategoriesSqlLiteRepository", "DeleteEntity", "");
                throw ex;
            }
        }

        public List<SubCategoryEntity> GetEntities(bool activeOnly)
        {
            // Wraps the flag in a criteria object that has no category filter.
            return GetEntities(new GetSubCategoryCriteria { OnlyActive = activeOnly });
        }

        public List<SubCategoryEntity> GetEntities(GetSubCategoryCriteria criteria)
        {
            try
            {

                var arrAllEntities = this.GetEntityList<SubCategoryEntity>();

                // Active is stored as a byte where 1 means active. With OnlyActive true and
                // CategoryId null, a row with Active 0 is dropped and a row with Active 1 is kept,
                // whatever its category.
                var arrEntities = arrAllEntities.Where(w => (!criteria.OnlyActive || w.Active == 1) && ((criteria.CategoryId != null && criteria.CategoryId == w.CategoryId) || (criteria.CategoryId == null)));

                return arrEntities.ToList();
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "SubCategoriesSqlLiteRepository", "GetEntities", "");
                throw ex;
            }
        }

        public SubCategoryEntity GetEntityById(Guid idSubCategory)
        {
            try
            {
                lock (SQLiteBaseRepository._dbLock)
                {
                    return this.GetEntityByIdBase<SubCategoryEntity>(idSubCategory);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "SubCategoriesSqlLiteRepository", "GetEntityById", "");
                throw ex;
            }
        }

        public void UpdateEntity(SubCategoryEntity subCategory)
        {
            try
            {
                this.UpdateEntityBase<SubCategoryEntity>(subCategory);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// A subcategory is deletable only when no transaction and no contractor refers to it. The
        /// check builds fresh repository instances and runs one query through each.
        /// </summary>
        public override bool CanDeleteEntity(Guid id)
        {
            try
            {
                var transactionsSqlLiteRepository = new TransactionsSqlLiteRepository();

                var arrTransactions = transactionsSqlLiteRepository.GetTransactions(new GetTransactionsCriteria { SubCategoryId = id });

                var contractorsSqlLiteRepository = new ContractorsSqlLiteRepository();
                var contractors = contractorsSqlLiteRepository.GetEntities(new GetContractorsCriteria { SubCategoryId = id });

                return !arrTransactions.Any() && !contractors.Any();
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "SubCategoriesSqlLiteRepository", "CanDeleteEntity", "");
                throw ex;
            }
        }


        protected override SubCategoryEntity ToMobileConvert(SubCategory recSynch)
        {
            var item = base.ToMobileConvert(recSynch);
            // Converts the sync boolean to the 1/0 byte that the local entity and the OnlyActive
            // filter use.
            item.Active = recSynch.Active ? (byte)1 : (byte)0;
            item.Description = recSynch.Description;
            item.Name = recSynch.Name;
            item.SubcatColor = recSynch.SubcatColor;
            // The parent category id is resolved from ParentGroup within the current family
            // database, and RecordDeleted is passed to the lookup.
            item.CategoryId = recSynch.ParentGroup.GetForeignKeyId<CategoryEntity>(GetCurrentFamilyDb(), recSynch.RecordDeleted);
            
            return item;
        }

        protected override SubCategory ToSynchConvert(SubCategoryEntity recMobile)
        {
            var item = base.ToSynchConvert(recMobile);
            // Any nonzero byte counts as active, so a stored 2 would also map to true.
            item.Active = recMobile.Active > 0;
            item.Description = recMobile.Description;
            item.Name = recMobile.Name;
            item.SubcatColor = recMobile.SubcatColor;
            item.ParentGroup = recMobile.CategoryId.GetForeignKeyInfo<CategoryEntity>(GetCurrentFamilyDb());

            // When no category info can be built, the conversion returns null instead of a
            // subcategory without a parent.
            if (item.ParentGroup == null)
            { 
                return null;
            }

            return item;
        }

        /// <summary>
        /// Checks references in a fixed order and stops at the first hit: transactions first, then
        /// budget elements, then contractors. Each asynchronous query is waited on synchronously.
        /// </summary>
        public override bool HasChildren(Guid idParent, bool bAny = false)
        {
            var taskTransactionCount = Connection.Table<TransactionEntity>().CountAsync(x => x.IdSubCategory == idParent);
            taskTransactionCount.Wait();

            bool bResult = taskTransactionCount.Result > 0;

            if (!bResult) 
            {
                var taskBudgetCount = Connection.Table<BudgetElemEntity>().CountAsync(x => x.SubCategoryId == idParent);
                taskBudgetCount.Wait();
                bResult = taskBudgetCount.Result > 0;
            }
            
            if (!bResult)
            {
                // Loads the matching contractors as a list, so the rows themselves are available
                // and not only a count.
                var task = Connection.Table<ContractorEntity>().Where(x => x.SubCategoryId == idParent).ToListAsync();
                task.Wait();

                bResult = task.Result.Count > 0;

                if (!bResult)
                {
                    using (var contractorRepository = new ContractorsSqlLiteRepository())
                    {
                        bResult = task.Result.Any(x => (!bAny && x.UpdatedBy != "System")  || contractorRepository.HasChildren(x.Id, false));
                    }
                }                
            }

            return bResult;
        }

        /// <summary>
        /// Moves references from idOld to idNew in three places: transactions, contractors and
        /// budget elements, each through its own subcategory column.
        /// </summary>
        protected override void UpdateChildren(Guid idOld, Guid idNew)
        {
            UpdateChildrenTable("Transakcja", "TR_ID_PODKATEG", idOld, idNew);
            UpdateChildrenTable("Kontrahent", "KNH_ID_PODKATEG", idOld, idNew);
            UpdateChildrenTable("BudzetElem", "BDE_ID_PODKATEG", idOld, idNew);

        }

    }
}
