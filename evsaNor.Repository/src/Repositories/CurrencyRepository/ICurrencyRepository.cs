/*
 * Currency store: the shared CRUD operations plus lookups of the primary currency, as an entity or
 * as a code, and of a currency by its code.
 */
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;

namespace evsaNor.Repository.Repositories.CurrencyRepository
{
    public interface ICurrencyRepository : ICRUDRepository<CurrencyEntity>
    {
        CurrencyEntity GetPrimaryCurrencyEntity();

        string GetPrimaryCurrencyCode();

        CurrencyEntity GetCurrencyByCode(string code);
    }
}
