/*
 * Subcategory store: the shared CRUD operations plus an overload of GetEntities that filters by a
 * criteria object.
 */
using System.Collections.Generic;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;

namespace evsaNor.Repository.Repositories.SubCategoriesRepository
{
    public interface ISubCategoriesRepository : ICRUDRepository<SubCategoryEntity>
    {
        List<SubCategoryEntity> GetEntities(GetSubCategoryCriteria criteria);
    }
}
