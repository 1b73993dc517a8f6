/*
 * Defines a class whose only member is a public parameterless constructor.
 */
using evsaNor.Repository.Entities;
using evsaNor.Sync.Types.LANDAVIKDb;
using Newtonsoft.Json;

namespace evsaNor.Repository.Repositories.CurrencyRepository
{
    public class CurrencyGenerator
    {
        public CurrencyGenerator() { }
    }
}
