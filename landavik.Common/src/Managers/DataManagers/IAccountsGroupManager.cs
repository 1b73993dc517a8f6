/*
 * Declares the account-group data manager by joining the group repository, CRUD and AccountGroup
 * model mapping. It adds seeding data for a given language and both reading and switching the
 * current dictionary language.
 */
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.AccountGroupRepository;
using evsaNor.Repository.Repositories.Base;
using landavik.Common.Models;


namespace landavik.Common.Managers.DataManagers
{
    public interface IAccountsGroupManager: IAccountGroupRepository, ICRUDRepository<AccountGroupEntity>, ISqlDataManager<AccountGroup, AccountGroupEntity>
    {
        void SeedData(string currLang);
        string GetCurrDictionaryLang();
        void ChangeDictionaryLanguage(string fromLang, string toLang);
    }
}
