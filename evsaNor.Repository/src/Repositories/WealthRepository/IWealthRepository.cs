using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;

namespace evsaNor.Repository.Repositories.WealthRepository
{
    /// <summary>
    /// Store of assets.
    /// </summary>
    public interface IWealthRepository : ICRUDRepository<WealthEntity>
    {
    }
}
