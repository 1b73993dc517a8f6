/*
 * Declares the contractor-group data manager by joining the group repository, CRUD and
 * ContractorsGroup model mapping. It adds seeding data for a given language and switching the
 * dictionary language.
 */
using landavik.Common.Models;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.ContractorsGroupsRepository;
using evsaNor.Sync.ConstantValues;

namespace landavik.Common.Managers.DataManagers
{
    public interface IContractorsGroupManager : IContractorsGroupsRepository, ICRUDRepository<ContractorGroupEntity>, ISqlDataManager<ContractorsGroup, ContractorGroupEntity>
    {
        void SeedData(string currLang);
        void ChangeDictionaryLanguage(string fromLang, string toLang);
    }
}
