/*
 * Declares the contractor data manager by joining the contractor repository, CRUD and Contractor
 * model mapping. It adds only dictionary-language switching between two language codes.
 */
using landavik.Common.Models;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.ContractorsRepository;
using evsaNor.Sync.ConstantValues;

namespace landavik.Common.Managers.DataManagers
{
    public interface IContractorManager : IContractorsRepository, ICRUDRepository<ContractorEntity>, ISqlDataManager<Contractor, ContractorEntity>
    {
        void ChangeDictionaryLanguage(string fromLang, string toLang);
    }
}
