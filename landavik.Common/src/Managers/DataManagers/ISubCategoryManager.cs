using landavik.Common.Models;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.SubCategoriesRepository;

namespace landavik.Common.Managers.DataManagers
{
    /// <summary>
    /// Combines the subcategories repository with CRUD and model mapping.
    /// </summary>
    public interface ISubCategoryManager : ISubCategoriesRepository, ICRUDRepository<SubCategoryEntity>, ISqlDataManager<SubCategory, SubCategoryEntity>
    {
    }
}
