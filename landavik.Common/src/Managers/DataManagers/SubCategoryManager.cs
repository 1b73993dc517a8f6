/*
 * Builds SubCategory models from the SQLite subcategory repository. Each model pairs a subcategory
 * entity with its parent category entity, which is looked up through a lazily created
 * CategoryManager. A subcategory whose category cannot be found produces no model: GetModelById
 * returns null for it and GetModelEntities leaves it out.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using landavik.Common.Models;
using evsaNor.DataAccess;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.SubCategoriesRepository;
using evsaNor.Sync.Types.LANDAVIKDb;
using SQLite;
using SubCategory = landavik.Common.Models.SubCategory;

namespace landavik.Common.Managers.DataManagers
{
    public class SubCategoryManager : SubCategoriesSqlLiteRepository, ISubCategoryManager
    {
        CategoryManager categoryManager; // this is not good! Used only in CreateModelFromEntity. WHY???

        /// <summary>
        /// Created on first access and reused after that, so this manager holds a single
        /// CategoryManager.
        /// </summary>
        CategoryManager CategoryManager
        {
            get
            {
                if (categoryManager == null)
                {
                    categoryManager = new CategoryManager();
                }
                return categoryManager;
            }
        }

        #region ISqlDataManager
        public SubCategory CreateModelFromEntity(SubCategoryEntity entity)
        {
            // The category lookup runs on a thread-pool task, and the calling thread blocks until
            // it completes.
            Task<CategoryEntity> getTask = Task.Run(() =>
            {
                return CategoryManager.GetEntityById(entity.CategoryId);
            });
            getTask.Wait();
            if (getTask.Result != null)
            {
                return new SubCategory(entity, getTask.Result);
            }
            return null;
        }

        /// <summary>
        /// Pobranie grupy o podanym id
        /// </summary>
        public SubCategory GetModelById(Guid id)
        {
            SubCategoryEntity item = GetEntityById(id);
            return item == null ? null : CreateModelFromEntity(item);
        }

        /// <summary>
        /// The optional filter is applied to the raw entity before a model is built, and a null
        /// filter keeps every entity. An entity that passes the filter but has no matching category
        /// is still dropped.
        /// </summary>
        public List<SubCategory> GetModelEntities(bool activeOnly, Func<SubCategoryEntity, bool> CheckFilter = null)
        {
            List<SubCategory> ret = new List<SubCategory>();

            var items = GetEntities(activeOnly);

            foreach (SubCategoryEntity item in items)
            {
                if (CheckFilter == null || CheckFilter(item))
                {
                    SubCategory r = CreateModelFromEntity(item);
                    if (r != null)
                    {
                        ret.Add(r);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// An explicit interface implementation that returns the base repository's connection.
        /// </summary>
        SQLiteAsyncConnection ISqlDataManager<SubCategory, SubCategoryEntity>.Connection
        {
            get
            {
                return base.Connection;
            }
        }
        #endregion ISqlDataManager
    }
}
