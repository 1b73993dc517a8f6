/*
 * Category store: the shared CRUD operations plus an asynchronous lookup, for a chooser, of
 * categories matching a filter string.
 */
using System.Collections.Generic;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using System.Threading.Tasks;

namespace evsaNor.Repository.Repositories.CategoriesRepository
{
    public interface ICategoriesRepository : ICRUDRepository<CategoryEntity>
    {
        Task<List<CategoryEntity>> GetEntitiesForChooser(string filterValue);
    }
}
