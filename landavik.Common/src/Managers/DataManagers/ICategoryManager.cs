/*
 * Declares the category data manager by joining the category repository, CRUD and Category model
 * mapping. It adds language-based seeding and language switching, plus a default colour lookup by
 * category type byte and name whose int? result may hold no value.
 */
using landavik.Common.Models;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.CategoriesRepository;
using evsaNor.Sync.ConstantValues;


namespace landavik.Common.Managers.DataManagers
{
    public interface ICategoryManager : ICategoriesRepository, ICRUDRepository<CategoryEntity>, ISqlDataManager<Category, CategoryEntity>
    {
        void SeedData(string currLang);
        void ChangeDictionaryLanguage(string fromLang, string toLang);

        int? GetColorDeflaut(byte categoryType, string categoryName);
    }
}
