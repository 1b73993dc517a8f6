/*
 * Declares the currency data manager by joining the currency repository, CRUD and Currency model
 * mapping. It adds reading the primary currency and two asynchronous rate lookups between a pair
 * of currency ids. It also provides a format string per language id, language-based seeding and
 * language switching.
 */
using landavik.Common.Models;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.CurrencyRepository;
using System.Threading.Tasks;


namespace landavik.Common.Managers.DataManagers
{
    public interface ICurrencyManager : ICurrencyRepository, ICRUDRepository<CurrencyEntity>, ISqlDataManager<Currency, CurrencyEntity>
    {
        Currency GetPrimaryCurrency();
        Task<decimal> GetExchangeRate(System.Guid currencyId1, System.Guid currencyId2);
        Task<decimal> GetBankExchangeRate(System.Guid currencyId1, System.Guid currencyId2);
        string GetCurrencyFormat(string langid);
        void SeedData(string currLang);
        void ChangeDictionaryLanguage(string fromLang, string toLang);
    }
}
