/*
 * Contractor group store: the shared CRUD operations plus an asynchronous lookup, for a chooser,
 * of groups matching a filter string.
 */
using System.Collections.Generic;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using System.Threading.Tasks;

namespace evsaNor.Repository.Repositories.ContractorsGroupsRepository
{
    public interface IContractorsGroupsRepository : ICRUDRepository<ContractorGroupEntity>
    {
        Task<List<ContractorGroupEntity>> GetEntitiesForChooser(string filterValue);
    }
}
