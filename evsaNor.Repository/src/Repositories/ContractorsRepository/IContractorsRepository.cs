/*
 * Contractor store: the shared CRUD operations plus an overload of GetEntities that filters by a
 * criteria object.
 */
using System.Collections.Generic;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;

namespace evsaNor.Repository.Repositories.ContractorsRepository
{
    public interface IContractorsRepository : ICRUDRepository<ContractorEntity>
    {
        List<ContractorEntity> GetEntities(GetContractorsCriteria criteria);
    }
}
