using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;

namespace evsaNor.Repository.Repositories.DictionaryRepository
{
    /// <summary>
    /// Store of dictionary entries.
    /// </summary>
    public interface IDictionaryRepository : ICRUDRepository<DictionaryEntity>
    {
    }
}
