using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;

namespace evsaNor.Repository.Repositories.UserRepository
{
    /// <summary>
    /// Store of the users of a family database.
    /// </summary>
    public interface IUserRepository : ICRUDRepository<UserEntity>
    {
    }
}
