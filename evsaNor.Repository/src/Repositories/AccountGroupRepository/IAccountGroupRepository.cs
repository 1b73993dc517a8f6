using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;

namespace evsaNor.Repository.Repositories.AccountGroupRepository
{
    /// <summary>
    /// Store of account groups.
    /// </summary>
    public interface IAccountGroupRepository : ICRUDRepository<AccountGroupEntity>
    {
    }
}
