using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using evsaNor.Repository.Types;
using evsaNor.Sync.Types;

namespace landavik.Common.Managers.UsersApiManager
{
    /// <summary>
    /// Most members are asynchronous and talk to a remote user service.
    /// </summary>
    public interface IUsersApiManager
    {
        /// <summary>
        /// Логин через АПИ
        /// </summary>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        Task<bool> TryLoginAsync(string login, string password);

        /// <summary>
        ///  Регистрация пользователя 
        /// </summary>
        /// <param name="email">Имя пользователя 
        /// (отправляем Емайл в обработку на серис)</param>
        /// <param name="password">Пароль пользователя</param>
        /// <returns>отправленный емайл для активации</returns>
        Task<string> Register(string email, string password);

        /// <summary>
        /// Повторно отправить письмо для активации
        /// </summary>
        /// <param name="email"></param>
        /// <returns>возвращает адрес емайл</returns>
        Task<string> ResendMailActivity(string email);

        /// <summary>
        /// Returns the user's family databases as a list.
        /// </summary>
        Task<List<UserFamilyDb>> GetMyFamilyDbs();

        /// <summary>
        /// The bAlways flag is the only input, and the method returns nothing to await.
        /// </summary>
        void UpdateUserInfo(bool bAlways);

        /// <summary>
        /// Returns whether deletion succeeded instead of throwing on a refusal.
        /// </summary>
        Task<bool> DeleteDatabase(Guid Id);

        /// <summary>
        /// bLogin defaults to false, so callers that omit it get the non-login path.
        /// </summary>
        Task<List<FamilyDbInfo>> GetCloudFamilyDbList(bool bLogin = false);


        /// <summary>
        /// Device type and id are passed as plain strings.
        /// </summary>
        Task RegisterTrial(string devType, string devId);
    }
}
