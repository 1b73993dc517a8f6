/*
 * Manages categories in SQLite and maps them between the sync record CategoryGroup and the local
 * CategoryEntity. Unlike the budget repositories, most methods here are synchronous. Only
 * GetEntitiesForChooser is async: it first filters on subcategory names with a separate
 * SubCategoriesSqlLiteRepository, then queries categories under _dbLock. Deletion goes children
 * first, removing the category's subcategories before the category row. HasChildren, which
 * CanDeleteEntity uses, looks at budget lines and subcategories, and UpdateChildren passes a
 * changed category id on to two child tables.
 */
namespace evsaNor.Repository.Repositories.CategoriesRepository
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using evsaNor.DataAccess.Exceptions;
    using evsaNor.Repository.Entities;
    using evsaNor.Repository.Repositories.Base;
    using evsaNor.Repository.Repositories.SubCategoriesRepository;
    using evsaNor.Sync.Types.LANDAVIKDb;

    /// <summary>
    /// Allows managing the Categories through SQLite database.
    /// </summary>
    public class CategoriesSqlLiteRepository : SQLiteSynchGroupedNamedBaseRepository<CategoryGroup, CategoryEntity>, ICategoriesRepository
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the CategoriesSqlLiteRepository class.
        /// </summary>
        public CategoriesSqlLiteRepository() : base()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The add entity.
        /// </summary>
        /// <param name="category">
        /// The category.
        /// </param>
        /// <returns>
        /// A new identifier for Category </returns>
        public Guid AddEntity(CategoryEntity category)
        {
            try
            {
                lock (_dbLock)
                {
                    // The Id is returned from the entity after AddEntityBase has run, under the
                    // lock.
                    this.AddEntityBase<CategoryEntity>(category);
                    return category.Id;
                }
            }
            catch (NameAlreadyExistsException ex)
            {
                // A duplicate name is rethrown without a log entry, so only unexpected failures
                // reach the general handler below.
                throw ex;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "CategoriesSqlLiteRepository", "AddEntity", "");
                throw ex;
            }
        }

        /// <summary>
        /// The remove Category.
        /// </summary>
        /// <param name="idCategory">
        /// The idCategory.
        /// </param>
        public void DeleteEntity(Guid idCategory)
        {
            try
            {
                var reposSubCat = new SubCategoriesSqlLiteRepository();
                var crit = new GetSubCategoryCriteria();
                crit.CategoryId = idCategory;
                // Collects the subcategories whose CategoryId is this category so they can be
                // deleted first.
                var list = reposSubCat.GetEntities(crit);
                foreach (var elem in list)
                {
                    this.DeleteEntiyBase(elem);
                }

                // The category row goes last, after its subcategories have been removed.
                this.DeleteEntiyBase(idCategory);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "CategoriesSqlLiteRepository", "DeleteEntity", "");
                throw ex;
            }
        }

        public List<CategoryEntity> GetEntities(bool activeOnly)
        {
            try
            {
                lock (_dbLock)
                {
                    // With activeOnly false every category is returned; with true, only those
                    // whose Active byte is 1.
                    return
                        this.GetEntityList<CategoryEntity>().Where(w => !activeOnly || w.Active == 1).ToList();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "CategoriesSqlLiteRepository", "GetEntities", "");
                throw ex;
            }
        }

        public async Task<List<CategoryEntity>> GetEntitiesForChooser(string filterValue)
        {
            List<SubCategoryEntity> listSubCategory = null;

            // A null, empty or whitespace filter leaves listSubCategory null, which disables the
            // exclusion below so every active category is returned.
            if (!string.IsNullOrWhiteSpace(filterValue))
            {
                var reposSubCategory = new SubCategoriesSqlLiteRepository();
                listSubCategory = reposSubCategory.GetEntities(false);
                // Keeps subcategories whose Name equals the filter after upper-casing both, so
                // 'food' matches 'Food'.
                listSubCategory =
                    listSubCategory.Where(w => w.Name.ToUpper() == filterValue.ToUpper()).ToList();
                reposSubCategory.Dispose();
            }

            return await Task.Run(
                () =>
                {
                    try
                    {
                        lock (_dbLock)
                        {
                            // Returns active categories that own none of the matching
                            // subcategories. Example: filtering on 'Food' when category A has a
                            // subcategory named 'Food' drops A, while category B with no such
                            // subcategory stays.
                            return
                                this.GetEntityList<CategoryEntity>()
                                    .Where(
                                        w => w.Active == 1
                                            && (listSubCategory == null
                                                || !listSubCategory.Any(x => x.CategoryId == w.Id)))
                                    .ToList();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogError(ex, "CategoriesSqlLiteRepository", "GetEntitiesForChooser", "");
                        throw ex;
                    }
                });
        }

        public CategoryEntity GetEntityById(Guid idCategory)
        {
            try
            {
                lock (_dbLock)
                {
                    return this.GetEntityByIdBase(idCategory);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "CategoriesSqlLiteRepository", "GetEntityById", "");
                throw ex;
            }
        }

        /// <summary>
        /// The modify Category.
        /// </summary>
        /// <param name="category">
        /// The category.
        /// </param>
        public void UpdateEntity(CategoryEntity category)
        {
            try
            {
                this.UpdateEntityBase(category);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override bool CanDeleteEntity(Guid id)
        {
            try
            {
                // Passes bAny as true, so a subcategory alone does not block deletion; only budget
                // lines on the category, or a subcategory that itself has children, do.
                return !this.HasChildren(id, true);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "CategoriesSqlLiteRepository", "CanDeleteEntity", "");
                throw ex;
            }
        }

        /// <summary>
        /// The to mobile convert.
        /// </summary>
        /// <param name="recSynch">
        /// The rec synch.
        /// </param>
        /// <returns>
        /// The <see cref="CategoryEntity"/>.
        /// </returns>
        protected override CategoryEntity ToMobileConvert(CategoryGroup recSynch)
        {
            var ret = base.ToMobileConvert(recSynch);
            // Active is stored locally as a byte: true becomes 1 and false 0.
            ret.Active = recSynch.Active ? (byte)1 : (byte)0;
            ret.Description = recSynch.Description;
            ret.Name = recSynch.Name;
            ret.CatColor = recSynch.CatColor;
            // The parent group id must parse as a byte from 0 to 255, or byte.Parse throws; a null
            // ParentGroup fails before the parse.
            ret.Type = byte.Parse(recSynch.ParentGroup.Id);
            return ret;
        }

        /// <summary>
        /// The to synch convert.
        /// </summary>
        /// <param name="recMobile">
        /// The rec mobile.
        /// </param>
        /// <returns>
        /// The <see cref="CategoryGroup"/>.
        /// </returns>
        protected override CategoryGroup ToSynchConvert(CategoryEntity recMobile)
        {
            var ret = base.ToSynchConvert(recMobile);
            // Any nonzero Active byte maps to true here.
            ret.Active = recMobile.Active > 0;
            ret.Description = recMobile.Description;
            ret.Name = recMobile.Name;
            ret.CatColor = recMobile.CatColor;
            // Type is turned back into the parent-group reference that ToMobileConvert parsed.
            ret.ParentGroup = recMobile.Type.GetForeignKeyInfo();
            return ret;
        }

        public override bool HasChildren(Guid idParent, bool bAny = false)
        {
            // Budget lines pointing at this category are checked first; if there is at least one,
            // the subcategory checks are skipped.
            var budgetElemsTask = this.Connection.Table<BudgetElemEntity>().Where(x => x.CategoryId == idParent).ToListAsync();
            budgetElemsTask.Wait();
            var bRet = budgetElemsTask.Result.Count > 0;

            if (!bRet)
            {
                var lstSubCat =
                    this.Connection.Table<SubCategoryEntity>().Where(x => x.CategoryId == idParent).ToListAsync();
                lstSubCat.Wait();
                bRet = lstSubCat.Result.Count > 0;

                if (bRet)
                {
                    using (var subCategoryRepository = new SubCategoriesSqlLiteRepository())
                    {
                        // With bAny false, a subcategory counts when its UpdatedBy is not 'System'
                        // or when it has children of its own; with bAny true, only the children
                        // test applies. Example: one subcategory updated by 'System' with no
                        // children gives false either way.
                        bRet = lstSubCat.Result.Any(
                            x =>
                                (!bAny && x.UpdatedBy != "System") || subCategoryRepository.HasChildren(x.Id, false));
                    }
                }
            }

            return bRet;
        }

        protected override void UpdateChildren(Guid idOld, Guid idNew)
        {
            // Passes two table and column pairs, Podkateg.PKT_ID_KATEG and then
            // BudzetElem.BDE_ID_KATEG, to UpdateChildrenTable with the old and new ids.
            this.UpdateChildrenTable("Podkateg", "PKT_ID_KATEG", idOld, idNew);
            this.UpdateChildrenTable("BudzetElem", "BDE_ID_KATEG", idOld, idNew);
        }

        #endregion
    }
}
